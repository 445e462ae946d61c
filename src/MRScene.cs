/*
 * Registers level objects in MRScene's per-type lists and builds the pairs that link each Player
 * runner (and, for tsunamis, each chaser NPC) to the hazards, pickups and triggers it interacts
 * with. AddGameplayObjects walks a whole transform hierarchy, AddRandomObjects handles one object,
 * and AddSpecialItems handles the direct children of a parent. All three dispatch on the object's
 * tag and fetch the matching component. Most branches check a list or scan the existing pairs
 * before adding, so a repeated call on the same object mostly restarts or re-enables it. The
 * pairing loops read _runners, _controllers and _npcControllers as they stand at call time, so
 * runners and NPCs must be registered before the objects that pair with them.
 */
using System.Linq;
using UnityEngine;

public partial class MRScene : MonoBehaviour
{
    /// <summary>
    /// Registers every tagged object under parent at any depth, but not parent itself. Each child's
    /// subtree is handled before the child, so for a chain A→B→C the order is C, B, A. Objects that
    /// pair against _npcControllers (the Tsunami case) therefore see only NPCs handled earlier in
    /// that order. MRStart is called regardless of level mode on every handled component except
    /// ChangeLaneTrigger, ChaserTrigger and Tsunami.
    /// </summary>
    public void AddGameplayObjects(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform tr = parent.GetChild(i);

            // Recursing first makes the walk post-order: descendants are registered before tr's
            // own tag is examined.
            AddGameplayObjects(tr.transform);

            // GetComponent checks tr itself only; the recursion above covers its descendants. The
            // result is added to _cameraEffects with no membership check.
            CameraEffectManager orig_cem = tr.GetComponent<CameraEffectManager>();
            if (orig_cem)
            {
                // Camera effects are started before being listed, and only by this method;
                // AddRandomObjects and AddSpecialItems do not look for them.
                orig_cem.MRStart();
                _cameraEffects.Add(orig_cem);
            }

           // Reset for each child. A case sets it to false when it finds an existing pair for the
           // component, and that suppresses creating new pairs for it.
           bool add = true;
            // Objects whose tag is not listed below fall through the switch and are ignored, apart
            // from the camera-effect check above. Each case expects the tagged object to carry the
            // named component, and no case tests the GetComponent result for null.
            switch (tr.tag)
            {
                case "SlowZone":
                {
                    MRSlowZoneController c = tr.GetComponent<MRSlowZoneController>();
                    _slowZoneControllers.Add(c);
                    c.MRStart();

                    // For a slow zone, _affectors rather than the pair list is the duplicate
                    // guard, so pairs are created only the first time the affector is seen.
                    // MRStart above still runs on every visit.
                    if (!_affectors.Contains(c.SpeedAffector))
                    {
                        _affectors.Add(c.SpeedAffector);
                        // One pair is made per runner in _runners whose type is Player. With two
                        // players, one slow zone yields two pairs, and NPC runners get none.
                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }
                        }
                    }
                }
                break;

                case "SpeedPad":
                {
                    MRSpeedPadController c = tr.GetComponent<MRSpeedPadController>();
                    c.MRStart();

                    // Speed pads, hurdles and obstacles are not put in _affectors by these
                    // methods, so their duplicate guard is this scan: any existing pair holding
                    // the affector means pairs already exist. If no Player runner exists, no pair
                    // is ever added, and a later visit just repeats the empty pairing loop.
                    foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                    {
                        if (a.affector == c.SpeedAffector)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }

                        }
                    }

                }
                break;

                case "Hurdle":
                {
                    MRHurdleController c = tr.GetComponent<MRHurdleController>();
                    c.MRStart();
                    // Same affector-pair scan as for the speed pad. The loop keeps going after a
                    // match, but all that matters is whether any match exists.
                    foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                    {
                        if (a.affector == c.SpeedAffector)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {

                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }
                        }
                    }

                    // _hurdles is guarded separately from the pairs, so a hurdle seen again is
                    // neither re-paired nor listed twice, although MRStart above runs again.
                    if (!_hurdles.Contains(c))
                    {
                        _hurdles.Add(c);
                    }

                }
                break;

                case "Obstacle":
                {
                    MRObstacleController c = tr.GetComponent<MRObstacleController>();
                    c.MRStart();

                    // Obstacle pairs are guarded by the same affector scan as hurdles.
                    foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                    {
                        if (a.affector == c.SpeedAffector)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }
                        }
                    }

                    _obstacles.Add(c);
                }
                break;

                case "Pickup":
                {
                    // The pickup is listed in _pickups, which CheckPickupCollision walks, before
                    // MRStart runs.
                    MRPickup c = tr.GetComponent<MRPickup>();
                    if (!_pickups.Contains(c))
                    {
                        _pickups.Add(c);
                    }
                    c.MRStart();

                    // An existing pair blocks new pairs only when the pickup's trigger is true,
                    // and such a pair and its pickup are switched back on. With trigger false, the
                    // scan leaves add true and the loop below runs.
                    foreach (MRRunnerPickupPair a in _runnerPickupPairs)
                    {
                        if (a.pickup == c)
                        {
                            if (a.pickup.trigger)
                            {
                                add = false;
                                a.enabled = true;
                                a.pickup.enabled = true;
                            }
                        }
                    }

                    if (add)
                    {
                        // Pickup pairs are built from _controllers rather than _runners, so each
                        // pair holds the MRRunnerController. Each pair also carries the pickup's
                        // trigger value as its third argument.
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerPickupPairs.Add
                                (
                                    new MRRunnerPickupPair(runner, c, c.trigger)
                                );
                            }
                        }
                    }
                }
                break;

                case "NpcController":
                {
                    MRNPCControllerBase c = tr.GetComponent<MRNPCControllerBase>();
                    // MRStart runs before the membership check, so a repeated visit restarts the
                    // NPC, while the pairing below happens only on its first registration.
                    c.MRStart();

                    if (!_npcControllers.Contains(c))
                    {
                        _npcControllers.Add(c);

                        // rocket
                        if (c.type == StageObjectType.Npc_Ball_Spike)
                        {
                            // The ball-spike pairs use the subclass component fetched from the
                            // same transform. Each Player controller's runner gets one pair with
                            // it.
                            MRNPCController_BallSpike d = tr.GetComponent<MRNPCController_BallSpike>();

                            foreach (MRRunnerController runner in _controllers)
                            {
                                if (runner.Runner.runnerType == MRRunnerType.Player)
                                {
                                    _rocketTriggerPairs.Add
                                    (
                                        new MRRocketTriggerPair
                                        (
                                            runner.Runner,
                                            d
                                        )
                                    );
                                }
                            }
                        }
                        else if (c.type == StageObjectType.NPC_FlyBird 
                            && CurrentLevel.Mode != MRMode.Challenge 
                            && CurrentLevel.Mode != MRMode.Special
                            && CurrentLevel.Mode != MRMode.TimeAttack
                            && CurrentLevel.Mode != MRMode.Collect)
                        {
                            // Fly-bird NPCs are paired only outside the Challenge, Special,
                            // TimeAttack and Collect modes. They are paired only with the
                            // MRPickupFly entries already in _pickupFlys at this moment, and each
                            // pair gets null as its third argument. Entries added to _pickupFlys
                            // later get no pair with this bird from here.
                            MRNPCController_FlyBird d = tr.GetComponent<MRNPCController_FlyBird>();

                            foreach (MRPickupFly pickupFly in _pickupFlys)
                            {
                                _pickupFlyPairs.Add
                                (
                                    new MRRunnerPickupFlyPair
                                    (
                                        d,
                                        pickupFly,
                                        null
                                    )
                                );
                            }
                        }
                    }
                }
                break;

                case "ChaserTrigger":
                {
                    // A chaser trigger is registered once, together with a single
                    // MRReactorTriggerPair holding all the reactors GetReactors returns at this
                    // moment. MRStart is not called on it.
                    MRTrigger c = tr.GetComponent<MRTrigger>();

                    if (!_triggers.Contains(c))
                    {
                        _triggers.Add(c);
                        MRTriggerReactor[] reactors = c.GetReactors();
                        _reactorTriggerPairs.Add(new MRReactorTriggerPair(c, reactors));

                        // Reactors that also carry an MRPickup are put in _pickups so
                        // CheckPickupCollision covers them. No runner-pickup pairs are created for
                        // them here, and the null test skips reactors without the component.
                        foreach (MRTriggerReactor r in reactors)
                        {
                            MRPickup pickup = r.GetComponent<MRPickup>();
                            if (pickup != null && !_pickups.Contains(pickup))
                            {
                                _pickups.Add(pickup);
                            }
                        }
                    }
                }
                break;

                case "ChangeLaneTrigger":
                {
                    // Lane-change triggers are only listed: no start call and no pairs.
                    MRChangeLaneTrigger c = tr.GetComponent<MRChangeLaneTrigger>();
                    if (!_laneTriggers.Contains(c))
                    {
                        _laneTriggers.Add(c);
                    };
                }
                break;

                case "FireBall":
                {
                    MRFireBallController c = tr.GetComponent<MRFireBallController>();
                    c.MRStart();

                    // FireBall and FireWall pairs link each Player controller's runner to the
                    // controller. A scan of the existing pairs is the only duplicate guard.
                    foreach (MRFireBallTriggerPair a in _fireballTriggerPairs)
                    {
                        if (a.fireballController == c)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _fireballTriggerPairs.Add
                                (
                                    new MRFireBallTriggerPair(runner.Runner, c)
                                );
                            }
                        }
                    }
                }
                break;

                case "FireWall":
                {
                    MRFireWallController c = tr.GetComponent<MRFireWallController>();
                    c.MRStart();


                    // FireWall pairs keep the controller in a member named fireballController, and
                    // the match compares against that.
                    foreach (MRFireWallTriggerPair a in _firewallTriggerPairs)
                    {
                        if (a.fireballController == c)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _firewallTriggerPairs.Add
                                (
                                    new MRFireWallTriggerPair(runner.Runner, c)
                                );
                            }
                        }
                    }
                }
                break;

                case "Tsunami":
                {
                    // Tsunamis are not started here; they are only paired, with both chaser NPCs
                    // and players. The chasers come from _npcControllers as registered so far, so
                    // an NPC handled after this tsunami is not paired with it.
                    MRTsunamiController c = tr.GetComponent<MRTsunamiController>();
                    foreach (MRTsunamiTriggerPair a in _tsunamiTriggerPairs)
                    {
                        if (a.tsunamiController == c)
                        {
                            add = false;
                        }

                    }

                    if (add)
                    {
                        // Chaser pairs are added before player pairs. Example: one chaser NPC
                        // already registered and one player controller give two pairs, with the
                        // chaser's first.
                        foreach (MRNPCControllerBase n in _npcControllers)
                        {
                            if(n.Runner.runnerType == MRRunnerType.Chaser)
                            {
                                _tsunamiTriggerPairs.Add
                                (
                                    new MRTsunamiTriggerPair(n.Runner, c)
                                );
                            }
                        }
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _tsunamiTriggerPairs.Add
                                (
                                    new MRTsunamiTriggerPair(runner.Runner, c)
                                );
                            }
                        }
                    }
                }
                break;

                case "VineTrigger":
                {
                    // Vine triggers and preload chasers are only started; this method puts them in
                    // no list or pair.
                    MRVineTrigger c = tr.GetComponent<MRVineTrigger>();
                    c.MRStart();
                }
                break;

                case "MRPickupPreload":
                    {

                        MRPickupChaser c = tr.GetComponent<MRPickupChaser>();
                        c.MRStart();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Registers a single object by its tag, with no recursion into its children and no
    /// camera-effect check. Outside Special mode, components are started with MRStart. In Special
    /// mode most are reset with RandomReset instead, while FireBall, FireWall, VineTrigger and
    /// MRPickupPreload are neither started nor reset. Unlike AddGameplayObjects, there is no
    /// fly-bird pairing, and a trigger that is already known has its pairs reset.
    /// </summary>
    public void AddRandomObjects(GameObject intrackObject)
    {
        // One flag for the single object passed in.
        bool add = true;
        switch (intrackObject.tag)
        {
            case "SlowZone":
            {
                MRSlowZoneController c = intrackObject.GetComponent<MRSlowZoneController>();
                // Each plain list insert in this method sits behind a Contains check, and each
                // pair insert behind a scan or a guard. Passing the same object again therefore
                // restarts or resets it instead of registering it twice.
                if (!_slowZoneControllers.Contains(c))
                {
                    _slowZoneControllers.Add(c);
                }
                // In Special mode the zone is reset with RandomReset instead of being started, and
                // most tags below follow the same split.
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }

                if (!_affectors.Contains(c.SpeedAffector))
                {
                    _affectors.Add(c.SpeedAffector);
                    foreach (MRRunner runner in _runners)
                    {
                        if (runner.runnerType == MRRunnerType.Player)
                        {
                            _runnerAffectorPairs.Add
                            (
                                new MRRunnerAffectorPair(runner, c.SpeedAffector)
                            );
                        }
                    }
                }
            }
            break;

            case "SpeedPad":
            {
                MRSpeedPadController c = intrackObject.GetComponent<MRSpeedPadController>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }

                // Same affector-pair scan as in AddGameplayObjects, so a pad first paired there is
                // recognised here.
                foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                {
                    if (a.affector == c.SpeedAffector)
                    {
                        add = false;
                    }
                }

                if (add)
                {
                    foreach (MRRunner runner in _runners)
                    {
                        if (runner.runnerType == MRRunnerType.Player)
                        {
                            _runnerAffectorPairs.Add
                            (
                                new MRRunnerAffectorPair(runner, c.SpeedAffector)
                            );
                        }

                    }
                }

            }
            break;

            case "Hurdle":
            {
                MRHurdleController c = intrackObject.GetComponent<MRHurdleController>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }
                foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                {
                    if (a.affector == c.SpeedAffector)
                    {
                        add = false;
                    }
                }

                if (add)
                {

                    foreach (MRRunner runner in _runners)
                    {
                        if (runner.runnerType == MRRunnerType.Player)
                        {
                            _runnerAffectorPairs.Add
                            (
                                new MRRunnerAffectorPair(runner, c.SpeedAffector)
                            );
                        }
                    }
                }

                if (!_hurdles.Contains(c))
                {
                    _hurdles.Add(c);
                }

            }
            break;

            case "Obstacle":
            {
                MRObstacleController c = intrackObject.GetComponent<MRObstacleController>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }

                foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                {
                    if (a.affector == c.SpeedAffector)
                    {
                        add = false;
                    }
                }

                if (add)
                {
                    foreach (MRRunner runner in _runners)
                    {
                        if (runner.runnerType == MRRunnerType.Player)
                        {
                            _runnerAffectorPairs.Add
                            (
                                new MRRunnerAffectorPair(runner, c.SpeedAffector)
                            );
                        }
                    }
                }

                // The Contains check keeps an object that is passed in again from appearing twice
                // in _obstacles.
                if (!_obstacles.Contains(c))
                {
                    _obstacles.Add(c);
                }
            }
            break;

            case "Pickup":
            {
                MRPickup c = intrackObject.GetComponent<MRPickup>();
                if (!_pickups.Contains(c))
                {
                    _pickups.Add(c);
                }
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }

                foreach (MRRunnerPickupPair a in _runnerPickupPairs)
                {
                    // Once a.pickup equals c, the second test compares c's trigger with itself. In
                    // effect, any pair already holding c blocks new pairs and is switched back on,
                    // whatever the trigger value.
                    if (a.pickup == c && a.pickup.trigger == c.trigger)
                    {
                        add = false;
                        a.enabled = true;
                        a.pickup.enabled = true;
                    }
                }

                if (add)
                {
                    foreach (MRRunnerController runner in _controllers)
                    {
                        if (runner.Runner.runnerType == MRRunnerType.Player)
                        {
                            _runnerPickupPairs.Add
                            (
                                new MRRunnerPickupPair(runner, c, c.trigger)
                            );
                        }
                    }
                }
            }
            break;

            case "NpcController":
            {
                MRNPCControllerBase c = intrackObject.GetComponent<MRNPCControllerBase>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
                else
                {
                    c.RandomReset();
                }

                // Only ball-spike NPCs get pairs here; this method has no fly-bird branch.
                if (!_npcControllers.Contains(c))
                {
                    _npcControllers.Add(c);

                    // rocket
                    if (c.type == StageObjectType.Npc_Ball_Spike)
                    {
                        MRNPCController_BallSpike d = intrackObject.GetComponent<MRNPCController_BallSpike>();

                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _rocketTriggerPairs.Add
                                (
                                    new MRRocketTriggerPair
                                    (
                                        runner.Runner,
                                        d
                                    )

                                );
                            }
                        }
                    }

                }
            }
            break;

            case "ChaserTrigger":
            {
                MRTrigger c = intrackObject.GetComponent<MRTrigger>();

                if (!_triggers.Contains(c))
                {
                    _triggers.Add(c);
                    MRTriggerReactor[] reactors = c.GetReactors();
                    _reactorTriggerPairs.Add(new MRReactorTriggerPair(c, reactors));

                    foreach (MRTriggerReactor r in reactors)
                    {
                        MRPickup pickup = r.GetComponent<MRPickup>();
                        if (pickup != null && !_pickups.Contains(pickup))
                        {
                            _pickups.Add(pickup);
                        }
                    }
                }
                else
                {
                    // A trigger seen before is not registered again. Instead, every
                    // MRReactorTriggerPair whose trigger is c has Reset called on it.
                    MRTriggerReactor[] reactors = c.GetReactors();
                    foreach (MRReactorTriggerPair pair in _reactorTriggerPairs)
                    {
                        if(pair.trigger == c )
                        {
                            pair.Reset();
                        }
                    }
                }

            }
            break;

            case "ChangeLaneTrigger":
            {
                MRChangeLaneTrigger c = intrackObject.GetComponent<MRChangeLaneTrigger>();
                if (!_laneTriggers.Contains(c))
                {
                    _laneTriggers.Add(c);
                };
            }
            break;

            case "FireBall":
            {
                MRFireBallController c = intrackObject.GetComponent<MRFireBallController>();
                // No RandomReset branch here. In Special mode the fireball is neither started nor
                // reset, though it is still paired below.
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }

                foreach (MRFireBallTriggerPair a in _fireballTriggerPairs)
                {
                    if (a.fireballController == c)
                    {
                        add = false;
                    }
                }

                if (add)
                {
                    foreach (MRRunnerController runner in _controllers)
                    {
                        if (runner.Runner.runnerType == MRRunnerType.Player)
                        {
                            _fireballTriggerPairs.Add
                            (
                                new MRFireBallTriggerPair(runner.Runner, c)
                            );
                        }
                    }
                }
            }
            break;

            case "FireWall":
            {
                MRFireWallController c = intrackObject.GetComponent<MRFireWallController>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }


                foreach (MRFireWallTriggerPair a in _firewallTriggerPairs)
                {
                    if (a.fireballController == c)
                    {
                        add = false;
                    }
                }

                if (add)
                {
                    foreach (MRRunnerController runner in _controllers)
                    {
                        if (runner.Runner.runnerType == MRRunnerType.Player)
                        {
                            _firewallTriggerPairs.Add
                            (
                                new MRFireWallTriggerPair(runner.Runner, c)
                            );
                        }
                    }
                }
            }
            break;

            case "Tsunami":
            {
                MRTsunamiController c = intrackObject.GetComponent<MRTsunamiController>();
                // Same pairing as in AddGameplayObjects: chasers already in _npcControllers first,
                // then Player controllers.
                foreach (MRTsunamiTriggerPair a in _tsunamiTriggerPairs)
                {
                    if (a.tsunamiController == c)
                    {
                        add = false;
                    }

                }

                if (add)
                {
                    foreach (MRNPCControllerBase n in _npcControllers)
                    {
                        if (n.Runner.runnerType == MRRunnerType.Chaser)
                        {
                            _tsunamiTriggerPairs.Add
                            (
                                new MRTsunamiTriggerPair(n.Runner, c)
                            );

                        }
                    }
                    foreach (MRRunnerController runner in _controllers)
                    {
                        if (runner.Runner.runnerType == MRRunnerType.Player)
                        {
                            _tsunamiTriggerPairs.Add
                            (
                                new MRTsunamiTriggerPair(runner.Runner, c)
                            );

                        }
                    }
                }
            }
            break;

            case "VineTrigger":
            {
                MRVineTrigger c = intrackObject.GetComponent<MRVineTrigger>();
                // Vine triggers and preload chasers are skipped entirely in Special mode.
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
            }
            break;

            case "MRPickupPreload":
            {
                MRPickupChaser c = intrackObject.GetComponent<MRPickupChaser>();
                if (_currentLevel.Mode != MRMode.Special)
                {
                    c.MRStart();
                }
            }
            break;

        }

    }

    /// <summary>
    /// Asks each pickup in _pickups to test its own collisions, including reactor pickups added by
    /// the ChaserTrigger cases. Pickups are visited in insertion order, and an empty list does
    /// nothing.
    /// </summary>
    public void CheckPickupCollision()
    {
        foreach (MRPickup pickup in _pickups)
        {
            pickup.CheckCollisionWithObj();
        }
    }

    /// <summary>
    /// Registers only the direct children of parent, with no recursion, and only for the SlowZone,
    /// SpeedPad, ChangeLaneTrigger, FireBall, FireWall, Tsunami and VineTrigger tags. Children with
    /// other tags, such as Pickup, Hurdle or Obstacle, are ignored. Starting and resetting follow
    /// the same Special-mode rules as AddRandomObjects.
    /// </summary>
    public void AddSpecialItems(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform tr = parent.GetChild(i);

            // Reset for each child, as in AddGameplayObjects.
            bool add = true;
            switch (tr.tag)
            {
                case "SlowZone":
                {
                    MRSlowZoneController c = tr.GetComponent<MRSlowZoneController>();
                    if (!_slowZoneControllers.Contains(c))
                    {
                        _slowZoneControllers.Add(c);
                    }
                    if (_currentLevel.Mode != MRMode.Special)
                    {
                        c.MRStart();
                    }
                    else
                    {
                        c.RandomReset();
                    }

                    // The affector list is the duplicate guard, so a zone already known from
                    // another method gets no new pairs.
                    if (!_affectors.Contains(c.SpeedAffector))
                    {
                        _affectors.Add(c.SpeedAffector);
                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }
                        }
                    }
                }
                break;

                case "SpeedPad":
                {
                    MRSpeedPadController c = tr.GetComponent<MRSpeedPadController>();
                    if (_currentLevel.Mode != MRMode.Special)
                    {
                        c.MRStart();
                    }
                    else
                    {
                        c.RandomReset();
                    }

                    // A speed pad already paired by any of the three methods is found here and is
                    // not paired again.
                    foreach (MRRunnerAffectorPair a in _runnerAffectorPairs)
                    {
                        if (a.affector == c.SpeedAffector)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunner runner in _runners)
                        {
                            if (runner.runnerType == MRRunnerType.Player)
                            {
                                _runnerAffectorPairs.Add
                                (
                                    new MRRunnerAffectorPair(runner, c.SpeedAffector)
                                );
                            }
                        }
                    }

                }
                break;

                case "ChangeLaneTrigger":
                {
                    MRChangeLaneTrigger c = tr.GetComponent<MRChangeLaneTrigger>();
                    if (!_laneTriggers.Contains(c))
                    {
                        _laneTriggers.Add(c);
                    };
                }
                break;

                case "FireBall":
                {
                    MRFireBallController c = tr.GetComponent<MRFireBallController>();
                    if (_currentLevel.Mode != MRMode.Special)
                    {
                        c.MRStart();
                    }

                    foreach (MRFireBallTriggerPair a in _fireballTriggerPairs)
                    {
                        if (a.fireballController == c)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _fireballTriggerPairs.Add
                                (
                                    new MRFireBallTriggerPair(runner.Runner, c)
                                );
                            }
                        }
                    }
                }
                break;

                case "FireWall":
                {
                    MRFireWallController c = tr.GetComponent<MRFireWallController>();
                    if (_currentLevel.Mode != MRMode.Special)
                    {
                        c.MRStart();
                    }


                    foreach (MRFireWallTriggerPair a in _firewallTriggerPairs)
                    {
                        if (a.fireballController == c)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _firewallTriggerPairs.Add
                                (
                                    new MRFireWallTriggerPair(runner.Runner, c)
                                );
                            }
                        }
                    }
                }
                break;

                case "Tsunami":
                {
                    // Only chaser NPCs already in _npcControllers are paired with this tsunami,
                    // ahead of the Player controllers.
                    MRTsunamiController c = tr.GetComponent<MRTsunamiController>();
                    foreach (MRTsunamiTriggerPair a in _tsunamiTriggerPairs)
                    {
                        if (a.tsunamiController == c)
                        {
                            add = false;
                        }

                    }

                    if (add)
                    {
                        foreach (MRNPCControllerBase n in _npcControllers)
                        {
                            if (n.Runner.runnerType == MRRunnerType.Chaser)
                            {
                                _tsunamiTriggerPairs.Add
                                (
                                    new MRTsunamiTriggerPair(n.Runner, c)
                                );

                            }
                        }
                        foreach (MRRunnerController runner in _controllers)
                        {
                            if (runner.Runner.runnerType == MRRunnerType.Player)
                            {
                                _tsunamiTriggerPairs.Add
                                (
                                    new MRTsunamiTriggerPair(runner.Runner, c)
                                );

                            }
                        }
                    }
                }
                break;

                case "VineTrigger":
                {
                    // VineTrigger is the last tag handled here. MRPickupPreload, which the other
                    // two methods accept, is not handled.
                    MRVineTrigger c = tr.GetComponent<MRVineTrigger>();
                    if (_currentLevel.Mode != MRMode.Special)
                    {
                        c.MRStart();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Prepares one hidden effect instance for a pickup type. The prefab named by info.Pickup_fx is
    /// loaded through the asset manager singleton, cloned, placed under pickupFX, deactivated, and
    /// stored under the StageObjectType obtained by casting info.Id. If the load yields null or
    /// something other than a GameObject, the as cast gives null and nothing is stored.
    /// </summary>
    public void initPickupFX(StageObjectInfo info)
    {
        GameObject prefabObject = CALVINEX.MRAssetManager.Instance.Load(info.Pickup_fx) as GameObject;

        if (prefabObject != null)
        {
            GameObject pickupObject = GameObject.Instantiate(prefabObject);
            // Assigning transform.parent keeps the instance's world position, rotation and scale
            // rather than its local values.
            pickupObject.transform.parent = pickupFX.transform;
            // Deactivated straight after creation so the effect stays hidden until it is enabled
            // elsewhere.
            pickupObject.SetActive(false);

            // Calling this again for the same Id replaces the stored reference, and the earlier
            // instance stays a child of pickupFX.
            _pickupsFX[(StageObjectType)info.Id] = pickupObject;
        }

    }

}
