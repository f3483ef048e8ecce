using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the text fields of an upgrade button. UpgradeView fills them in.
/// </summary>
public class UpgradeButton : MonoBehaviour {

    [SerializeField]
    public Text displayName;
    [SerializeField]
    public Text price;
    [SerializeField]
    public Text number;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update ()
    {  
	}
}
