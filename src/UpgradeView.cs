/*
 * Lists upgrades not yet bought as buttons and keeps them in step with BuyableService. Start makes
 * a button only for upgrades not bought, showing name, cost and "P" or "X" from GetPersistant, and
 * wires it to BuyUpgrade. Update shows those CanBuyUpgrade accepts as clickable, hides bought
 * ones, shows the rest disabled, and tints the upgrade menu button yellow while any can be bought.
 * RefreshUpgrade, run when the panel opens, sets clickability from IsUnlocked instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UpgradeView : MonoBehaviour
{

    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private MainPanelView upgradePanel;
    [SerializeField]
    private Upgrade[] upgrades;

    [SerializeField]
    private Button prefabBuyable;
    [SerializeField]
    private Transform upgradeContainer;
    /// <summary>
    /// Holds only upgrades unbought at Start; RefreshUpgrade skips any upgrade without an entry.
    /// </summary>
    private Dictionary<Upgrade, Button> allUpgradesButton = new Dictionary<Upgrade, Button>();

    // Use this for initialization
    void Start()
    {
        foreach (Upgrade upgrade in upgrades)
        {
            if(!BuyableService.Instance.IsUpgradeBought(upgrade))
            {
                Button button = Instantiate(prefabBuyable);
                UpgradeButton upgradeButton = button.GetComponent<UpgradeButton>();
                upgradeButton.displayName.text = upgrade.DisplayName;
                upgradeButton.price.text = upgrade.OriginalCost.ToString();

                if (upgrade.GetPersistant()){
                    upgradeButton.number.text = "P";
                } else {
                    upgradeButton.number.text = "X";
                }
                allUpgradesButton.Add(upgrade, button);
                button.transform.SetParent(upgradeContainer);
                button.interactable = BuyableService.Instance.CanBuyUpgrade(upgrade);
                // The foreach variable is captured per iteration, so each button buys its own
                // upgrade.
                button.onClick.AddListener(delegate () { BuyUpgrade(upgrade); });
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        bool canNewUpgrade = false;
        // Runs every frame, so the interactable values set here replace those from RefreshUpgrade
        // by the next frame.
        foreach (Upgrade upgrade in allUpgradesButton.Keys)
        {  
            if(BuyableService.Instance.CanBuyUpgrade(upgrade)) {
                allUpgradesButton[upgrade].gameObject.SetActive(true);
                allUpgradesButton[upgrade].interactable = true;
                canNewUpgrade = true;
            } else {
                // Bought upgrades are hidden rather than removed, so their entries stay in the
                // dictionary.
                if (BuyableService.Instance.IsUpgradeBought(upgrade))
                {
                    allUpgradesButton[upgrade].gameObject.SetActive(false);
                }
                else
                {
                    allUpgradesButton[upgrade].gameObject.SetActive(true);
                    allUpgradesButton[upgrade].interactable = false;
                }                
            }
        }
        if (canNewUpgrade)
        {
            upgradeButton.GetComponent<Image>().color = Color.yellow;
        } else {
            upgradeButton.GetComponent<Image>().color = Color.white;
        }


    }

    public void EnlargeUpgrade()
    {
        // Activated before the refresh and Enlarge, since Enlarge only hides the other panels.
        upgradePanel.gameObject.SetActive(true);
        RefreshUpgrade();
        upgradePanel.Enlarge();
    }

    public void ShrinkUpgrade()
    {
        upgradePanel.Shrink();
    }
    private void RefreshUpgrade()
    {

        foreach (Upgrade upgrade in upgrades)
        {
            if (!allUpgradesButton.ContainsKey(upgrade))
            {
                continue;
            }
            if (!upgrade.IsUnlocked())
            {
                allUpgradesButton[upgrade].interactable = false;
            }
            else
            {
                allUpgradesButton[upgrade].interactable = true;
            }
        }
    }

    private void BuyUpgrade(Upgrade upgrade)
    {
        BuyableService.Instance.BuyUpgrade(upgrade);
    }
}
