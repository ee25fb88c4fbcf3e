/*
 * Popup whose Open rebinds the back key to Exit, so a second back press quits the application.
 */
using UnityEngine;

public class QuitDialog : Popup
{
    public override void Open()
    {
        base.Open();
        SingletonBehaviour<IngameUIManager>.Instance.BackButtonAction = Exit;
    }

    public void Exit()
    {
        Application.Quit();
    }
}
