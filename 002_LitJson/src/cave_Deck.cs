/*
 * Runs the deck's salamander and acid pool and saves what the player has done. Before feeding,
 * clicking the salamander or the cave-hole popup plays the fire-breath animation and sound. A
 * magnifier hit on the salamander's hitbox feeds it: this saves SALAMANDER_FED, removes both
 * popups and plays the eat animation. A hit on the acid pool plays the glove dip and adds the full
 * glove jar, the item cave_Chest needs to melt its lock. A coroutine started on load plays a drip
 * sound forever at fixed intervals.
 */
using UnityEngine;
using System.Collections;

public class cave_Deck : SceneRoot
{
	private const string SALAMANDER_FED = "SALAMANDER_FED";
    private const string STONE_PIECE_PICKED_UP = "STONE_PIECE_PICKED_UP";
	private const string SALAMANDER_FIRE_BREATH_ANIMATION = "salamander_fire";
	private const string SALAMANDER_EAT_ANIMATION = "salamander_eat";
    /// <summary>
    /// The loop starts reading at index 1, so the waits run 0.75, 1.25, 2.2 and 4.8 seconds and
    /// then repeat.
    /// </summary>
    private static float[] TIME_BETWEEN_PARTICLES = new float[4]{4.8f, .75f, 1.25f, 2.2f};
    private const float SOUND_PLAYBACK_DELAY = 1f;

	public GameObject Salamander;
	public GameObject SalamanderTextPopup;
	public GameObject SalamanderHitBox;
	public GameObject ToCaveHoleTextPopupButton;
	public GameObject AcidPool;
    public GameObject SquareStonePiece;
    public GameObject AcidDripParticle;

    public AudioClip acidDripSound;
	public AudioClip SalamanderFire;
	public AudioClip SalamanderEat;
    public AudioClip PuzzleFinish;
    public AudioClip AcidScoop;

    private Animation SalamanderAnimation;
	private bool salamanderFed;

    public Animation gloveDipAnimation;

	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded ();

		SalamanderAnimation = Salamander.animation;

		// Cached because the popup click handler checks it on each click.
		salamanderFed = SceneState.hasKey (SALAMANDER_FED);
		if (salamanderFed) {
			Destroy (ToCaveHoleTextPopupButton);
			Destroy (SalamanderTextPopup);
		}

        gloveDipAnimation.gameObject.SetActiveRecursively(false);
		
        if (SceneState.hasKey(STONE_PIECE_PICKED_UP))
        {
            Destroy(SquareStonePiece);
        }


        // play dripAnimation
        StartCoroutine(HandleDripAnimation());
	}

	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete ();

		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 33);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 71);
	}

	private void TextPopupButtonClicked(GameObject buttonClicked)
	{
		if (!salamanderFed) {
			if(buttonClicked == SalamanderTextPopup || buttonClicked == ToCaveHoleTextPopupButton )
			{
				SalamanderAnimation.Stop ();
				SalamanderAnimation.Play(SALAMANDER_FIRE_BREATH_ANIMATION);
				AudioSource.PlayClipAtPoint(SalamanderFire, Vector3.zero);
			}
		}
	}

	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		// These two checks are independent and neither looks at the item; only the collider name
		// decides.
		if (magnifierHit.colliderName == SalamanderHitBox.name) {
			StartCoroutine(handleSalamanderEat());
		}

		if (magnifierHit.colliderName == AcidPool.name) {
            StartCoroutine(pickUpGloveJar());
		}
	}

	private IEnumerator handleSalamanderEat()
	{
		// Saved before the animation, so leaving mid-animation still counts the salamander as fed.
		SceneState.AddObject (SALAMANDER_FED, "Y");
		salamanderFed = true;

		SalamanderAnimation.Play (SALAMANDER_EAT_ANIMATION);
		Destroy (ToCaveHoleTextPopupButton);
		Destroy (SalamanderTextPopup);

		AudioSource.PlayClipAtPoint(SalamanderEat, Vector3.zero);
		// The objective unlock and the finish sound wait until the eat clip has played through.
		yield return new WaitForSeconds (SalamanderAnimation [SALAMANDER_EAT_ANIMATION].length);

		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 34);
		AudioSource.PlayClipAtPoint(PuzzleFinish, Vector3.zero);
	}

    private IEnumerator pickUpGloveJar()
    {
        gloveDipAnimation.gameObject.SetActiveRecursively(true);
        gloveDipAnimation.Play();
        
        // The item is added as soon as the dip starts, not after the animation.
        InventoryManager.Instance.OnAddItem("in_gloveJar_full", false);

        yield return new WaitForSeconds(gloveDipAnimation.clip.length);
        gloveDipAnimation.gameObject.SetActiveRecursively(false);
        yield return null;
        AudioSource.PlayClipAtPoint(AcidScoop, Vector3.zero);
    }

    private void OnFlyFinished(GameObject flyingObject)
    {
        if (flyingObject == SquareStonePiece)
        {
            SceneState.AddObject(STONE_PIECE_PICKED_UP, "Y");
        }
    }

    // ANIMATIONS
    private IEnumerator HandleDripAnimation()
    {

        ParticleSystem acidDripParticle = AcidDripParticle.GetComponent<ParticleSystem>();

        acidDripParticle.Play();
        yield return new WaitForSeconds(SOUND_PLAYBACK_DELAY);

        int index = 0;
        // Never exits on its own; it runs until the coroutine is stopped or this object goes away.
        while (true)
        {

            AudioSource.PlayClipAtPoint(acidDripSound, Vector3.zero);
            // Advances before waiting, so index 0's 4.8 seconds is used last in each round.
            index = (index + 1) % TIME_BETWEEN_PARTICLES.Length;
            yield return new WaitForSeconds(TIME_BETWEEN_PARTICLES[index]);
        }
        
    }
}
