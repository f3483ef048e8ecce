/*
 * Full-screen panel switching: Enlarge deactivates every other active MainPanelView but does not
 * activate itself, so callers activate it first; Shrink shows the city view registered with
 * CityService and hides this panel.
 */
using UnityEngine;

public class MainPanelView : MonoBehaviour {
    private MainPanelView standardCityView;

    public void Shrink()
    {
        standardCityView = CityService.Instance.GetStandardCityView();
        standardCityView.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void Enlarge()
    {
        foreach(MainPanelView it in FindObjectsOfType<MainPanelView>())
        {
            if (it != this)
            {
                it.gameObject.SetActive(false);
            }            
        }        
    }

    // Use this for initialization
    void Start () {    
    }
	
	// Update is called once per frame
	void Update () {
    }

    private void Awake()
    {
    }

}
