/*
 * Runs a small whirlwind NPC that pushes the main runner onto a random free neighbouring track
 * when a collision event names this NPC as runner2. toRandomTrack is subscribed to the scene's
 * collision event in MRStart. isHit, set on death, and isCollideBack, set on the first push, block
 * further pushes until Reset clears them.
 */
using UnityEngine;

public class MRNPCController_LittleWhirlWind : MRNPCController {

    public bool isHit = false;
    public bool isCollideBack = false;

    public override void MRStart()
    {
        base.MRStart ();

		// Removing before adding avoids duplicate subscriptions if MRStart runs again.
		_scene.RunnersCollidedEventHandler -= this.toRandomTrack;
		_scene.RunnersCollidedEventHandler += this.toRandomTrack;
    }

    public override void Reset()
    {
        base.Reset();
        isHit = false;
        isCollideBack = false;
    }

    protected override void handleDead ()
    {
        isHit = true;
        base.handleDead();
    }

    private void toRandomTrack(object sender, MRRunnersCollidedEventArgs args)
    {
        // Skips collisions that do not involve this active NPC, happen after death or a previous
        // push, or occur with the main runner exactly one track away or not rendered.
        if(args.runners.runner2.gameObject != this.gameObject || 
            !args.runners.runner2.gameObject.activeSelf || 
            isHit || 
            isCollideBack ||
            Mathf.Abs(_mainRunner.TrackLine.trackId - _runner.TrackLine.trackId)==1 ||
            !MRScene.Instance.GetMainRunnerController().isRender)
            return;

        // Set before the lane check, so a collision with no free lane still uses up the push.
        isCollideBack = true;
        MRTrackLine lineVo = null;
        MRTrackLine leftVo = MRScene.Instance.GetLeftLine(_scene.GetMainRunnerController().Runner.TrackLine);
        MRTrackLine rightVo = MRScene.Instance.GetRightLine(_scene.GetMainRunnerController().Runner.TrackLine);
        // Leaves if both neighbours are missing or locked, which ensures the loop below can end.
        if ((leftVo == null || leftVo.isLock) && (rightVo == null || rightVo.isLock))
            return;
        // Each pass picks left or right at 50/50 and fires toward that line, repeating until the
        // chosen line exists and is unlocked.
        while(lineVo == null || lineVo.isLock)
        {
            int index = Random.Range(0, 2);
            if (index == 0)
            {
                lineVo = MRScene.Instance.GetLeftLine(_scene.GetMainRunnerController().Runner.TrackLine);
                _scene.GetMainRunnerController().FireToLeft(lineVo);
            }
            else
            {
                lineVo = MRScene.Instance.GetRightLine(_scene.GetMainRunnerController().Runner.TrackLine);
                _scene.GetMainRunnerController().FireToRight(lineVo);
            }
        }
    }
}
