/*
 * Gathers references to the menu camera and the UI panels when it starts, and hands startup to the
 * UI manager. Panels are found by child name under the UIManager singleton's object. The static
 * helpers show or hide a controller in one of two ways: by moving its Transform to one side of x =
 * 0, or by switching its NGUI active state.
 */
using UnityEngine;


public class MRUIManager : MonoBehaviour 
{
    //ui elements
    private MRData _data;

    [HideInInspector]
    public GameObject menuUI;
    [HideInInspector]
    public GameObject menuCamera;

    [HideInInspector]
    public GameObject mainUIPanel;
    [HideInInspector]
    public GameObject rootMenuPanel;
    [HideInInspector]
    public GameObject levelSelectionPanel;
    [HideInInspector]
    public GameObject loadingPanel;
    [HideInInspector]
    public GameObject CommonPanel;
    [HideInInspector]
    public GameObject ShopPanel;
    [HideInInspector]
    public GameObject TutorialPanel;

    public static int _globalFlag = 0;

    public bool useNewUISystem = true;

    void Start() 
    {
        menuUI = UIManager.Instance.gameObject;
        menuCamera = MRHelper.FindInChildren(menuUI, "Camera", false);

        mainUIPanel = MRHelper.FindInChildren(menuUI, "mainUIPanel", false);
        rootMenuPanel = MRHelper.FindInChildren(menuUI, "rootMenuPanel", false);
        loadingPanel = MRHelper.FindInChildren(menuUI, "loadingPanel", false);
        levelSelectionPanel = MRHelper.FindInChildren(menuUI, "LevelSelectionPanel", false);
        CommonPanel = MRHelper.FindInChildren(menuUI, "CommonPanel", false);
        ShopPanel = MRHelper.FindInChildren(menuUI, "ShopPanel", false);

        if (useNewUISystem)
        {
            // Only when useNewUISystem is set is the child UIManager started through MRStart;
            // otherwise Start just collects the panel references.
            UIManager myUIManager = menuUI.GetComponentInChildren<UIManager>();
            myUIManager.MRStart();
        }
    }
    
    void Update() 
    {
    
    }


    public static void ShowController(Transform transform)
    {
        // Negating the whole position mirrors it through the origin, so y and z flip too: (-5, 2,
        // 0) becomes (5, -2, 0). A position with x at exactly 0 is left unchanged.
        if (transform.position.x < 0)transform.position *= -1;                 
    }
    
    public static void HideController(Transform transform)
    {
        // This is the counterpart of the Transform overload of ShowController: a positive x is
        // mirrored to the negative side, which marks the controller as hidden.
        if (transform.position.x > 0)transform.position *= -1;                  
    }
    
    public static void HideController(GameObject obj)
    {
        // The current NGUI state is read first, so SetActive is called only when the state would
        // actually change.
        if(NGUITools.GetActive(obj))
            NGUITools.SetActive(obj, false);
    }
    
    public static void ShowController(GameObject obj)
    {
        if(!NGUITools.GetActive(obj))
            NGUITools.SetActive(obj, true);
    }
}
