/*
 * Schedules the recurring shadow invasions and drives the resurrection panel. Start repeats
 * ShadowInvasion by name using the first delay and repeat rate from BuyableService. Opening the
 * panel rebuilds three lists, buildings with upgrade count and output, upgrades, and new
 * achievements, and labels the proceed button with the total output. Resurrect restarts the
 * invasion timer, performs the resurrection, requests a hard reinit once INSPIRATION is above 20,
 * and closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResurrectionBehaviour : MonoBehaviour
{
    [SerializeField]
    private MainPanelView resurrectionPanel;
    [SerializeField]
    private Transform linePrefab;
    [SerializeField]
    private Text textPrefab;

    [SerializeField]
    private Transform buildingPanel;
    [SerializeField]
    private Transform upgradePanel;
    [SerializeField]
    private Transform achievementPanel;
    [SerializeField]
    private Text goToNextCityButton;
    // Use this for initialization
    void Start()
    {
        InvokeRepeating("ShadowInvasion", BuyableService.Instance.GetFirstInvasionTime(), BuyableService.Instance.GetRepeatRateInvasionTime());
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void EnlargeResurection()
    {
        // Activated first because Enlarge only hides the other panels.
        resurrectionPanel.gameObject.SetActive(true);
        resurrectionPanel.Enlarge();
        RefreshInspirationGains();
    }

    public void ShrinkResurection()
    {
        resurrectionPanel.Shrink();
    }

    private void RefreshInspirationGains()
    {
        List<BuyableLevel> buildings = BuyableService.Instance.GetAllBuildings();
        List<Upgrade> upgrades = BuyableService.Instance.GetAllUpgrades();
        List<Achievement> achievements = BuyableService.Instance.GetAllNewAchievements();
        int childCount = buildingPanel.childCount;
        // Destroy waits until end of frame, so this countdown over a fixed childCount reaches
        // every old child; the same pattern clears the other two panels.
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(buildingPanel.GetChild(i).gameObject);
        }
        foreach (BuyableLevel building in buildings)
        {
            // Each line holds three texts: name, upgrade count with a trailing space, and output
            // string.
            Transform line = Instantiate(linePrefab);
            Text text1 = Instantiate(textPrefab);
            text1.text = building.center.DisplayName;
            text1.transform.SetParent(line);
            Text text2 = Instantiate(textPrefab);
            text2.text = "" + building.upgradeNumber + " ";
            text2.transform.SetParent(line);
            Text text3 = Instantiate(textPrefab);
            text3.text = "" + BuyableService.Instance.CalculateRunOutputString(building);
            text3.transform.SetParent(line);
            line.SetParent(buildingPanel);           
        }
        childCount = upgradePanel.childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(upgradePanel.GetChild(i).gameObject);
        }
        foreach (Upgrade upgrade in upgrades)
        {
            Text text = Instantiate(textPrefab);
            text.text = upgrade.DisplayName;
            text.transform.SetParent(upgradePanel);
        }
        childCount = achievementPanel.childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(achievementPanel.GetChild(i).gameObject);
        }
        foreach (Achievement achievement in achievements)
        {
            Text text = Instantiate(textPrefab);
            text.text = achievement.GetDisplayName();
            text.transform.SetParent(achievementPanel);
        }
        goToNextCityButton.text = "Proceed to the next City (+ " + BuyableService.Instance.CalculateRunOutputTotalString() + ")";
    }

    public void Resurrect()
    {
        // Cancelled first so the schedule from Start is replaced, not doubled, and the next
        // invasion waits the full first delay again.
        CancelInvoke("ShadowInvasion");
        InvokeRepeating("ShadowInvasion", BuyableService.Instance.GetFirstInvasionTime(), BuyableService.Instance.GetRepeatRateInvasionTime());
        BuyableService.Instance.GetResurrection().Resurrect();
        // Read after Resurrect has run; the reinit needs a value strictly above 20.
        if (BuyableService.Instance.GetResurrection().GetPlayerValue(TypePayment.INSPIRATION) > 20)
        {
            Debug.Log("Finish story");
            BuyableService.Instance.HardReinitAsk();

        }
        ShrinkResurection();
    }

    /// <summary>
    /// Invoked by name, so the strings in Start and Resurrect must match this method.
    /// </summary>
    public void ShadowInvasion()
    {
        BuyableService.Instance.ShadowInvasion();
    }
}
