/*
 * Runs a Gino NPC that, depending on its type, wears armor or shoes over a hidden body. Once its
 * health falls to half, the gear model is hidden, its break particles play and the body is shown.
 * Reset restores the gear and the running animation.
 */
using UnityEngine;
using CALVINEX;

public class MRNPCController_Gino : MRNPCControllerBase {

	private GameObject body;
	private GameObject shoes;
    private GameObject armor;

    private ParticleSystem[] shoesParticles;
    private ParticleSystem[] armorParticles;

	bool _showBody = true;

	public override void MRStart()
	{
		base.MRStart();

        // Cleared on start but set again by every Reset.
        hasTwoLife = false;
		body = MRHelper.FindInChildren(gameObject, "TrkHaz_Gino_body");
		// Types other than armor and shoes look up only the body and leave it visible.
		if (type == StageObjectType.NPC_Gino_Armor) {
			armor = MRHelper.FindInChildren(gameObject, "TrkHaz_Gino_armor");
			var particle = MRHelper.FindInChildren (gameObject, "PFX_DestroyArmor");
			armorParticles = particle.GetComponentsInChildren<ParticleSystem> ();
			MRHelper.MRHideController (body);
		} else if (type == StageObjectType.NPC_Gino_Shoes) {
			shoes = MRHelper.FindInChildren(gameObject, "TrkHaz_Gino_shoes"); 
            var particle = MRHelper.FindInChildren(gameObject, "PFX_DestroyShoe");
            shoesParticles = particle.GetComponentsInChildren<ParticleSystem>();
            MRHelper.MRHideController (body);
		}
	}
	protected override void handleHitted()
	{
        // With HPMax 100 the swap happens at HP 50 or below; _showBody makes it happen once until
        // Reset.
        if (HP <= 0.5f * HPMax && _showBody) {
			if (type == StageObjectType.NPC_Gino_Armor) {
				MRHelper.MRHideController (armor);
                foreach (var one in armorParticles)
                {
                    one.Play();
                }
				MRHelper.MRShowController (body);
				// Bounds are reselected because the visible model has just changed.
				_runner.ReselectBounds ();
			} else if (type == StageObjectType.NPC_Gino_Shoes) {				
				MRHelper.MRHideController (shoes);
                foreach (var one in shoesParticles)
                {
                    one.Play();
                }
                MRHelper.MRShowController (body);
				_runner.ReselectBounds ();
			}
			_showBody = false;
		}
		// The base handler runs after the swap, so even a killing hit swaps the model first.
		base.handleHitted ();
	}

	public override void Reset()
	{
        hasTwoLife = true;
		if (type == StageObjectType.NPC_Gino_Armor) {
            MRHelper.MRHideController(body);
			MRHelper.MRShowController (armor);
		} else if (type == StageObjectType.NPC_Gino_Shoes) {
            MRHelper.MRHideController(body);
			MRHelper.MRShowController (shoes);
		}
		_showBody = true;
		base.Reset ();
		// After the base reset, hurt flags are cleared and Run is played so the NPC does not
		// resume a hurt pose.
		_animator.SetBool ("NPC_Hurt_FromLeft", false);
		_animator.SetBool ("NPC_Hurt_FromRight", false);
		_animator.Play ("Run");
	}

	protected override void syncNpcSpeed() {
		base.syncNpcSpeed();
	}
}
