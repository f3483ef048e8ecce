// Stand-in for the Fungus story flowchart, which cannot be had here. The story's blocks are not
// written: running a block prints its name with the string variables the flowchart holds, so a
// run shows which story moment was reached.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        private readonly Dictionary<string, string> stringVariables = new Dictionary<string, string>();

        public void SetStringVariable(string key, string value)
        {
            stringVariables[key] = value;
        }

        public void ExecuteBlock(string blockName)
        {
            Console.WriteLine("[story] " + blockName + string.Concat(stringVariables.Select(item => " " + item.Key + "=" + item.Value)));
        }
    }
}
