/*
 * Moves one button with iTween tweens on its local position. InitUtility must run first to bind
 * the button and its id; ActiveMove then slides it into a slot chosen by the id, LeaveMove slides
 * it off to the left, Shark nudges it sideways, and ResetPosition parks it to the right.
 */
using CALVINEX;
using UnityEngine;

public class MRButtonMoveUtility  {

    private GameObject _button;
    public int _id;

    public void InitUtility(GameObject button , int id) {
        _button = button;
        _id = id;
    }

    /// <summary>
    /// The target x is (_id - Global.EXCHANGE_ID_PREFIX) * 165, so consecutive ids sit 165 units
    /// apart; the start delay grows 0.02 s per id, e.g. id 10 waits 0.2 s.
    /// </summary>
    public void ActiveMove() {
        iTween.Init(_button);
        iTween.MoveTo(_button, iTween.Hash(
            "easeType", iTween.EaseType.easeOutBack, 
            "time", 0.5f,
            "delay",_id*0.02f,
            "position", new Vector3((_id - Global.EXCHANGE_ID_PREFIX) * 165, -12.3f, 0f),
            "islocal", true));
    }

    public void LeaveMove(int delay) {
        iTween.Init(_button);
        // A delay of 0 starts no tween; a delay of 3 waits 0.15 s before moving to x -1024.
        if (delay != 0 ) {
            iTween.MoveTo(_button, iTween.Hash(
                "easeType", iTween.EaseType.easeInBack, 
                "time", 0.5f,
                "delay",delay*0.05f,
                "position", new Vector3(-1024f, -12.3f, 0f),
                "islocal", true));
        }
        
    }

    public void Shark(float offset) {
        iTween.ForceFinsh(_button);
        // The target is read from the current local position, so each call adds its offset to
        // wherever the button is then.
        iTween.MoveTo(_button, iTween.Hash(
            "easeType", iTween.EaseType.easeOutBack, 
            "time", 0.3f,
            "delay",0,
            "position", new Vector3(_button.transform.localPosition.x + offset, _button.transform.localPosition.y, 0f),
            "islocal", true));
    }

    public void ResetPosition() {
        _button.transform.localPosition =  new Vector3(1024f, -12.3f, 0f);
        iTween.Stop(_button);
    }
}
