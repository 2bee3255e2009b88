/*
 * A two-state menu that stays alive across scene loads. In MainMenu a centred button loads the
 * Test_OpenIAP scene, and in Test_OpenIAP a bottom-right button loads the Clearup scene and
 * returns to MainMenu.
 */
using UnityEngine;

public class Test_IAP : MonoBehaviour
{
    enum Status
    {
        MainMenu,           //测试菜单界面
        Test_OpenIAP,       //OpenIAP测试
    };

    Status CurStatus = Status.MainMenu;
    int buttonWidth = 360;
    int buttonHeight = 80;
    void Awake()
    {
        // DontDestroyOnLoad keeps this object, and with it CurStatus, alive across the LoadLevel
        // calls below; without it the menu would go away with the old scene.
        GameObject.DontDestroyOnLoad(this);
    }

    void OnGUI()
    {
        switch (CurStatus)
        {
            case Status.MainMenu:
                {
                    //OpenIAP测试
                    if (GUI.Button(new Rect((Screen.width - buttonWidth) / 2, (Screen.height - buttonHeight) / 2 - buttonHeight * 0.5f, buttonWidth, buttonHeight), "OpenIAP_Test"))
                    {
                        Application.LoadLevel("Test_OpenIAP");
                        CurStatus = Status.Test_OpenIAP;
                    }
                    break;
                }
            case Status.Test_OpenIAP:
                {
                    //返回主菜单
                    if (GUI.Button(new Rect((Screen.width - buttonWidth * 1.5f), (Screen.height - buttonHeight * 1.5f), buttonWidth, buttonHeight), "MainMenu"))
                    {
                        Application.LoadLevel("Clearup");
                        CurStatus = Status.MainMenu;
                    }
                    break;
                }
        }
    }
}
