/*
 * Builds one text label per configured achievement and colours it grey while locked or green once
 * unlocked. Start passes the array to BuyableService.LoadAchievements, then instantiates a label
 * per achievement under the container and records it in displayAchievements, which
 * RefreshAchievement indexes for every array element. EnlargeAchievements activates the panel,
 * recolours the labels, then lets the panel hide the other panels; ShrinkAchievements hands the
 * screen back to the city view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementView : MonoBehaviour {

    [SerializeField]
    private Button achievementButton;
    [SerializeField]
    private MainPanelView achievementPanel;
    [SerializeField]
    private Achievement[] achievements;

    private bool expanded = false;

    [SerializeField]
    private Text prefabTextAchievement;
    [SerializeField]
    private Transform achievementContainer;
    private Dictionary<Achievement, Text> displayAchievements = new Dictionary<Achievement, Text>();

    // Use this for initialization
    void Start() {
        BuyableService.Instance.LoadAchievements(achievements);
        foreach (Achievement achievement in achievements)
        {
            Text instance = Instantiate(prefabTextAchievement);
            instance.text = achievement.GetDisplayName();
            // Add throws if the same achievement appears twice in the array.
            displayAchievements.Add(achievement, instance);
            instance.transform.SetParent(achievementContainer);
        }
        
    }
    
    void Update() { }

    public void EnlargeAchievements()
    {
        achievementPanel.gameObject.SetActive(true);
        expanded = true;
        RefreshAchievement();
        achievementPanel.Enlarge();
    }

    public void ShrinkAchievements()
    {
        expanded = false;
        achievementPanel.Shrink();
    }

    public void RefreshAchievement() {

        foreach (Achievement achievement in achievements)
        {
            if (!achievement.IsUnlocked())
            {
                displayAchievements[achievement].color = Color.grey;
            }
            else
            {
                displayAchievements[achievement].color = Color.green;
            }
        }
    }
}
