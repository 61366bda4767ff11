/*
 * Handles a menu button's click according to its action field. Car and colour browsing is passed
 * to BikeSelectionRoom on "FrontScreenGuiCamera", and the start actions begin a race. Starting
 * beyond level 1 first shows a new-or-continue panel; StartNew then resets level to 1, while
 * Continue keeps it.
 */
using UnityEngine;

public class carSelectionMenu : MonoBehaviour {

    public carMenu action;

    void OnClick() {
        // none and any unlisted value do nothing.
        switch (action)
        {
            case carMenu.NextCar:
                nextCar();
                break;
            case carMenu.NextColor:
                nextColor();
                break;
            case carMenu.PrevCar:
                prevCar();
                break;
            case carMenu.PrevColor:
                prevColor();
                break;
            case carMenu.StartRace:
                startRace();
                break;
            case carMenu.StartNew:
                StartNew();
                break;
            case carMenu.Continue:
                ContinueLast();
                break;
            default:
                break;
        }
    }

    private void nextCar()
    {
        GameObject.Find("FrontScreenGuiCamera").GetComponent<BikeSelectionRoom>().NextModel();
    }

    private void nextColor()
    {
        GameObject.Find("FrontScreenGuiCamera").GetComponent<BikeSelectionRoom>().NextColor();
    }

    private void prevCar()
    {
        GameObject.Find("FrontScreenGuiCamera").GetComponent<BikeSelectionRoom>().PreviousModel();
    }

    private void prevColor()
    {
        GameObject.Find("FrontScreenGuiCamera").GetComponent<BikeSelectionRoom>().PreviousColor();
    }

    private void startRace()
    {
        // The interstitial is requested before either branch.
        AdmobAd.Instance().ShowInterstitialAd();
        if (Globals.level > 1)
        {
            // Panels are switched by moving them: "choosing" is pushed to z -1000 and
            // "newOrContinue" is brought to the origin.
            GameObject.Find("UIRoot/Camera/Anchor/Panel/choosing").transform.localPosition = new Vector3(0, 0, -1000);
            GameObject.Find("UIRoot/Camera/Anchor/Panel/newOrContinue").transform.localPosition = Vector3.zero;
        }
        else
        {
            Globals.StartRace();
        }
    }

    private void StartNew()
    {
        Globals.level = 1;
        Globals.StartRace();
    }
    private void ContinueLast()
    {
        Globals.StartRace();
    }
    public enum carMenu
    {
        none,
        NextCar,
        PrevCar,
        NextColor,
        PrevColor,
        StartRace,
        StartNew,
        Continue
    }

}
