/*
 * Singleton tutorial panel made of one selectable backdrop; selecting it starts the game through
 * MainGameStateController.
 */
using SynoRel.concurrent;
using FennoBex.UI;
using UnityEngine;

using ValueChanged = System.Action<object, object>;

public class TutorialUI : UIPanelElement
{
    private static TutorialUI _instance;
    public static TutorialUI instance
    {
        get
        {
            return _instance ?? (_instance = new TutorialUI());
        }
    }

    private TutorialUI()
    {
        this.attachSubMap(backPanel, "backPanel");

        backPanel.setSelectCallback(new Procedure(delegate() { MainGameStateController.instance.gotoGame(); }));
    }

    SelectableElement backPanel = new SelectableElement();
}
