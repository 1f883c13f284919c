/*
 * Gives a debug money shortcut: the component stays only when the process was launched with
 * --debug-mode, and then left Ctrl+Shift+Home adds 1000 and left Ctrl+Shift+End takes 1000 through
 * the garage, refreshing the shop GUI.
 */
using UnityEngine;

public class ShopCheat : MonoBehaviour
{
    public ShopGarage Garage;

    private void Awake()
    {
        string[] cmdArgs = System.Environment.GetCommandLineArgs();
        for (int i = 0; i < cmdArgs.Length; i++)
        {
            if (cmdArgs[i] == "--debug-mode")
            {
                return;
            }
        }

        // Destroys just this component, not its GameObject, so without the flag Update never runs.
        Destroy(this);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
        {
            if (Input.GetKeyDown(KeyCode.Home))
            {
                Garage.AddMoney(1000);
                Garage.UpdateShopGUI();
            }
            if (Input.GetKeyDown(KeyCode.End))
            {
                Garage.AddMoney(-1000);
                Garage.UpdateShopGUI();
            }
        }
    }
}
