/*
 * Shows a pop-up that pages through notification pictures downloaded from the server.
 * HandlerNotificationData, registered in MRStart, sizes the shared Global.NotificationTexs array
 * to the received list and starts one download per notice, each filling its own slot. The end of
 * the first download shows slot 0. MREnter picks the first picture, or the default texture when
 * the array is empty, and the arrow buttons move notificationIndex within the array bounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MRUINotification : MRUIPopBase
{
    public GameObject CloseButton;
    public GameObject PreviousButton;
    public GameObject NextButton;
    public UITexture NotificationPicture;
	private Texture defaultTexture;
	private Camera _camera;

	public CloseEvent CloseNotificationEvent;
	[SerializeField]
    private List<NotificationDataInfo> dataInfos = new List<NotificationDataInfo>();
	/// <summary>
	/// -1 means no notification is selected and the default picture is shown.
	/// </summary>
	private int notificationIndex = -1;

    public override void MRStart()
    {
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        // References assigned in the Inspector take priority, and only missing ones are searched
        // for by child name. For the arrow buttons, the child carrying the listener becomes the
        // press target.
        if (CloseButton == null)
        {
            CloseButton = MRHelper.FindInChildren(gameObject, "GUI_X");
        }
        if (PreviousButton == null)
        {
            PreviousButton = MRHelper.FindInChildren(gameObject, "Button_Previous").GetComponentInChildren<UIEventListener>().gameObject;
        }
        if (NextButton == null)
        {
            NextButton = MRHelper.FindInChildren(gameObject, "Button_Next").GetComponentInChildren<UIEventListener>().gameObject;
        }

        if (NotificationPicture == null)
        {
            NotificationPicture = MRHelper.FindInChildren(gameObject, "Texture").GetComponent<UITexture>();
        }
        // Captured before any notification texture is assigned, so it keeps the picture the prefab
        // starts with, for use in the empty case.
        defaultTexture = NotificationPicture.mainTexture;

        if (CloseButton != null)
        {
            UIEventListener.Get(CloseButton).onPress = ButtonClosePress;
        }
        if (PreviousButton != null)
        {
            UIEventListener.Get(PreviousButton).onPress = ButtonPreviousPress;
        }
        if (NextButton != null)
        {
            UIEventListener.Get(NextButton).onPress = ButtonNextPress;
        }
        

        base.MRStart();

        RegisterEvent();
    }

    void RegisterEvent()
    {
        CALVINEX.MREventSystem.Instance.GetNotificationInfoHandler += HandlerNotificationData;
    }

    void UnregisterEvent()
    {
        if (CALVINEX.MREventSystem.Instance != null)
        {
            CALVINEX.MREventSystem.Instance.GetNotificationInfoHandler -= HandlerNotificationData;
        }
    }

    public override void MREnter()
    {
        base.MREnter();
        // A null array falls to the else branch, which sets index 0. SetNotificationIndex(0) then
        // changes nothing because of its null check. An empty array shows the default picture
        // instead.
        if (Global.NotificationTexs != null && Global.NotificationTexs.Length == 0)
        {
            notificationIndex = -1;
            SetNotificationIndex(-1);
        }
        else
        {
            notificationIndex = 0;
            SetNotificationIndex(0);
        }
    }

    public override void MRLeave()
    {
        base.MRLeave();
    }

    public override void MRReset()
    {
        base.MRReset();
    }

    public override void MRUpdate()
    {
        base.MRUpdate();
    }

    void ButtonClosePress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UINotification);
			if (CloseNotificationEvent != null)
			{
				CloseNotificationEvent();
			}

            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    void ButtonPreviousPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // The index stays at 0 on the first picture, and the sound still plays when the index
            // cannot move.
            if (notificationIndex > 0)
            {
                notificationIndex--;
                SetNotificationIndex(notificationIndex);
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    void ButtonNextPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            // The upper bound is Length - 1: with three pictures, presses move the index from 0 to
            // 1 to 2 and then stop.
            if (Global.NotificationTexs != null && notificationIndex < Global.NotificationTexs.Length - 1)
            {
                notificationIndex++;
                SetNotificationIndex(notificationIndex);
            }
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }
	
    public void HandlerNotificationData(object obj, CALVINEX.GetNotificationArg arg)
    {
        if (arg.code == CALVINEX.NetCode.RespondSuccess)
        {
            // Each successful response replaces both the previous list and the array, so slots are
            // indexed by position in the latest notice list.
            dataInfos.Clear();
            int index = 0;

            Global.NotificationTexs = new Texture[arg.notice.notices.Count];
            foreach (CALVINEX.NotificationData data in arg.notice.notices)
            {
                NotificationDataInfo info = new NotificationDataInfo();
                info.Notification = data;
                info.TexProfile = data.pic;

                dataInfos.Add(info);
                // Only the first entry gets the start callback, so the picture is refreshed once,
                // when download 0 finishes, and not when later downloads finish.
                if (index == 0)
                {
                    dataInfos[0].StartNoticeEvent += CheckStartNotification;
                }
                // NotificationDataInfo is not a component, so its coroutine runs on the UI
                // manager. The loop index tells the coroutine which array slot to fill.
                _uiManager.StartCoroutine(info.SetNotificationTexture(index));

                index++;
            }

            if (arg.notice.notices.Count == 0)
                Global.IsFirstNotification = false;
        }
        else
        {
            Debug.Log("Get Notification Data Error !");
        }


    }

    void SetNotificationIndex(int index = -1)
    {
        // Index -1 restores the picture captured in MRStart. Other indices are ignored unless they
        // fall inside the array.
        if (index == -1)
        {
            NotificationPicture.mainTexture = defaultTexture;
            return ;
        }

        if (Global.NotificationTexs != null && index >= 0 && index < Global.NotificationTexs.Length)
        {
            if (Global.NotificationTexs != null && index < Global.NotificationTexs.Length)
            {
                NotificationPicture.mainTexture = Global.NotificationTexs[index];
            }
        }       
    }

    void CheckStartNotification()
    {
        if (Global.NotificationTexs != null && Global.NotificationTexs.Length > 0)
        {
            NotificationPicture.mainTexture = Global.NotificationTexs[0];
        }
    }

    void OnDestroy()
    {
        UnregisterEvent();
    }

    public class NotificationDataInfo
    {
        public CALVINEX.NotificationData Notification;
        public string TexProfile;
        public Texture Tex;
        public SetStartNoticeEvent StartNoticeEvent;
        public delegate void SetStartNoticeEvent();

        public IEnumerator SetNotificationTexture(int index)
        {
            WWW www = new WWW(TexProfile);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
            }
            else
            {

                Tex = www.texture;
                Global.NotificationTexs[index] = Tex;
            }
            www.Dispose();
            if (StartNoticeEvent != null)
            {
                StartNoticeEvent();
            }
        }
    }

    public delegate void CloseEvent();
}
