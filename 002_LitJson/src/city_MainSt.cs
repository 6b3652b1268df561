/*
 * Controls the main street: a news box that shows and hides a newspaper, and a game machine whose
 * coin target answers clicks with a random refusal line. An item magnifier hitting the coin target
 * records the token, plays the coin sound and text, and loads the forgotten puzzle after three
 * seconds. When the token flag is already saved, the door and coin target are destroyed and the
 * closed sign hidden on load.
 */
using UnityEngine;
using System.Collections;


public class city_MainSt : SceneRoot 
{
	/// CONSTANTS ---------------------
    private const string TOKEN_USED = "TOKEN_USED";
	
	/// PUBLIC FIELDS --------------------
    public GameObject newsPaper;
    public GameObject closedSign;
    public TextPopupButton door;
    public GameObject coinTarget;
	
	public AudioClip[] gameGuyFailSounds;
	public string[] gameGuyFailTexts;
    public AudioClip gameGuyCoinSound;
    public string gameGuyCoinText;
	
	
	/// PRIVATE FIELDS -------------------
	private AudioSource gameGuyAudio;
	
	
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        gameGuyAudio		= GetComponent<AudioSource>();
        newsPaper.SetActiveRecursively( false );
        if( SceneState.activeObjects.ContainsKey( TOKEN_USED ) )
        {
            TokenUsed();
        }
    }
	
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		
		//Log entry unlock.
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 88 );
	}
	
    private void TokenUsed()
    {
        Destroy( door.gameObject );
        Destroy( coinTarget );
        closedSign.SetActiveRecursively( false );
    }

    private void OnItemMagnifierHit( ItemMagnifier.ItemMagnifierHit magnifierHit )
    {
        // Matches on the collider name only.
        if ( coinTarget != null && magnifierHit.colliderName == coinTarget.name )
        {
			SceneState.AddObject( TOKEN_USED, "y" );
			StartCoroutine( "PlayForgottenGame" );
			// The coin target is destroyed only when the magnifier hits it.
			Destroy( coinTarget );
        }
	}
	
	
	private IEnumerator PlayForgottenGame()
	{
		gameGuyAudio.clip			= gameGuyCoinSound;
		gameGuyAudio.Play();
		displayGreeting( gameGuyCoinText );
		yield return new WaitForSeconds( 3.0f );
		SceneManager.Instance.OnLoadScene( Scene.city_Forgotten, false, true, true, Vignette.None, false, false );
	}

	
    private void OnGUIButtonClicked( GUIButton b )
    {		
        if( b.name.Equals( "to_Newsbox" ) )
        {
            CameraZoomer.Instance.Reset( 3 );
            newsPaper.SetActiveRecursively( true );
        }
        if( b.name.StartsWith( "newspaper" ) )
        {
            newsPaper.SetActiveRecursively( false );
        }

        // A destroyed coinTarget compares equal to null in Unity, so after the token is used these
        // clicks do nothing.
        if( coinTarget != null )
        {
            if ( b.name.StartsWith( coinTarget.name ) )
            {
                // Stops a line still playing so refusals do not overlap.
                if( gameGuyAudio.isPlaying )
                {
                    gameGuyAudio.Stop();
                }
				// One index picks both sound and text, so gameGuyFailSounds and gameGuyFailTexts
				// must line up and be equally long.
				int choice				= Random.Range( 0, gameGuyFailSounds.Length );
                gameGuyAudio.clip		= gameGuyFailSounds[choice];
                gameGuyAudio.Play();
                displayGreeting( gameGuyFailTexts[choice] );
            }
        }
    }
	
	private void displayGreeting( string greetingText )
	{
		GameObject go = Instantiate( Resources.Load("Prefabs/Popup_dialogue" ) ) as GameObject;
		DialogPopup popUp = go.GetComponent<DialogPopup>();
		popUp.OnInitialize( CharacterState.GAMEGUY , greetingText, 5f );
	}
}
