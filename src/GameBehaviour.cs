/*
 * When Unity awakens this component, it builds a resurrection from the shared buyable service and
 * initializes it.
 */
using UnityEngine;

public class GameBehaviour : MonoBehaviour {
    /// <summary>
    /// Stays null until Awake assigns it.
    /// </summary>
    public IResurrection resurrection;
    public GameBehaviour() { }
    public void Awake() {
        resurrection = new Resurrection(BuyableService.Instance);
        resurrection.Init();
    }
}
