/*
 * Shows one text line per TypePayment value, created in Start and rewritten every frame from
 * gameBehaviour.resurrection.GetPlayerValue. Both methods enumerate the same enum, so each key
 * Update reads was added by Start; each line is the amount, a space and the enum name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesView : MonoBehaviour
{

    [SerializeField]
    public Text resourcePrefab;
    [SerializeField]
    public Transform parent;
    [SerializeField]
    private GameBehaviour gameBehaviour;


    private Dictionary<TypePayment, Text> textRef = new Dictionary<TypePayment, Text>();

    // Use this for initialization
    void Start()
    {
        foreach (TypePayment type in System.Enum.GetValues(typeof(TypePayment)))
        {
            Text text = Instantiate(resourcePrefab);
            text.text = "" + gameBehaviour.resurrection.GetPlayerValue(type) + " " + type.ToString();
            text.transform.SetParent(parent);
            textRef.Add(type, text);
        }
    }

    // Update is called once per frame
    void Update()
    {

        foreach (TypePayment type in System.Enum.GetValues(typeof(TypePayment)))
        {
            textRef[type].text = "" + gameBehaviour.resurrection.GetPlayerValue(type) + " " + type.ToString();
        }
    }
}
