/*
 * Makes a whirlwind NPC throw the main runner sideways when the two collide. MRStart rehooks
 * toRandomTrack on the scene's collision event, removing it first so repeated starts keep a single
 * subscription. Reset clears both flags, and handleDead sets isHit so a dead whirlwind stops
 * reacting.
 */
using UnityEngine;

public class MRNPCController_BigWhirlWind : MRNPCController
{
	public	bool isHit;
	public	bool isCollideBack;

	public	override void MRStart()
	{
		base.MRStart ();
		_scene.RunnersCollidedEventHandler -= toRandomTrack;
		_scene.RunnersCollidedEventHandler += toRandomTrack;
	}

	public override void Reset ()
	{
		base.Reset();
		isHit = false;
		isCollideBack = false;
	}

	protected	override void handleDead ()
	{
		isHit = true;
		base.handleDead ();
	}

	/// <summary>
	/// Reacts only when this whirlwind is the second runner of the pair, is active, is neither hit
	/// nor already pushed back, and the main runner is rendered. isCollideBack limits it to one
	/// push per Reset.
	/// </summary>
	private void toRandomTrack(object sender, MRRunnersCollidedEventArgs args)
	{
		if (args.runners.runner2.gameObject != gameObject || !args.runners.runner2.gameObject.activeSelf ||
			isHit || isCollideBack || !MRScene.Instance.GetMainRunnerController().isRender) {
			return;
		}

		// The first runner takes a huge hurt with a 3.5 s recovery before it is moved.
		args.runners.runner1.GetController()._recoverTime = 3.5f;
		args.runners.runner1.GetController().IsRecover = false;
		args.runners.runner1.GetController ().IsHurtedRecover = true;
		args.runners.runner1.GetController ().Hurt (MRRunnerState.RS_HurtFromLeft_Huge, args.runners.runner2, false, false, 0);

		isCollideBack = true;
		
		MRTrackLine line = null;
		MRTrackLine newline = null;
		int loopCount = 0;
		int tries = 0;
		// A pick with no lane or a locked one is tried again, at most 21 picks as in the fire ball's
		// push; the last fly called stands.
		while ((line == null || line.isLock) && tries++ <= 20)
		{
			// A positive lane gap picks the right-hand branch and a negative one the left; when
			// the lanes match, either is picked at random.
			int dis = _mainRunner.TrackLine.trackId - _runner.TrackLine.trackId;
			int ran;
			if (dis > 0)
			{
				ran = 1;
			}
			else if(dis < 0)
			{
				ran = 0;
			}
            else
            {
                ran = Random.Range(0, 2);
            }
            // With adjacent lanes the runner is fired one lane over, and the loop ends even if
            // that lane is locked. A missing lane ends it with no fire.
            if (Mathf.Abs(dis) == 1)
            {
                if (ran == 0)
                {
                    line = MRScene.Instance.GetLeftLine(_scene.GetMainRunnerController().Runner.TrackLine);
                    if (line == null) break;
                    _scene.GetMainRunnerController().FireToLeft(line);
                }
                else
                {
                    line = MRScene.Instance.GetRightLine(_scene.GetMainRunnerController().Runner.TrackLine);
                    if (line == null) break;
                    _scene.GetMainRunnerController().FireToRight(line);
                }
                break;
            }
            else
            {
                if (ran == 0)
                {
                    line = MRScene.Instance.GetLeftLine(_scene.GetMainRunnerController().Runner.TrackLine);
                    
                    // Walks outward until a lane sits exactly two ids from this whirlwind's
                    // trackId; running off the edge falls back to the last lane seen. For example,
                    // with the whirlwind on 2 and the runner on 4 going right: lane 5 is three
                    // away, and if 6 does not exist, line becomes 5 with loopCount 3. If even the
                    // first lane is missing, line stays null and the outer loop tries again.
                    while (true)
                    {
                        if (line == null)
                        {
                            line = newline;
                            break;
                        }
                        loopCount = Mathf.Abs(line.trackId - trackId);
                        if (loopCount == 2)
                            break;
                        newline = line;
                        line = MRScene.Instance.GetLeftLine(line);
                    }

                    _scene.GetMainRunnerController().FlyToLeft(line, loopCount);
                }
                else
                {
                    line = MRScene.Instance.GetRightLine(_scene.GetMainRunnerController().Runner.TrackLine);
                    
                    while (true)
                    {
                        if (line == null)
                        {
                            line = newline;
                            break;
                        }
                        loopCount = Mathf.Abs(line.trackId - trackId);
                        if (loopCount == 2)
                            break;
                        newline = line;
                        line = MRScene.Instance.GetRightLine(line);
                    }

                    _scene.GetMainRunnerController().FlyToRight(line, loopCount);
                }
            }
        }
    }
}
