/*
 * Runs a glass-window puzzle with two parts. In the first part, each of six glass shape items is
 * placed by a magnifier hit, which fades out the matching blank fragments. In the second part,
 * wheels are rotated to move the leaves that hold fragments; the puzzle is solved once every shape
 * is placed and every leaf sits correctly. OnSceneLoaded groups the fragments by name and sorts
 * the wheels by name, then calls Load. Load either jumps to Solve when the chapter state marks the
 * window completed, or restores the placed flags, wheel angles and leaf transforms from
 * SceneState. Every completion path (CheckAnswer, hints, cheat) ends in OnExit, which records
 * completion and returns to the hallway after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class house_GlassWindow : SceneRoot {

	/// <summary>
	/// Keys under which Save stores each shape's placed flag, written as bool.ToString() so Load
	/// can read it back with bool.Parse.
	/// </summary>
	private const string STAR_PLACED = "STAR_PLACED";
	private const string CIRCLE_PLACED = "CIRCLE_PLACED";
	private const string PENTAGON_PLACED = "PENTAGON_PLACED";
	private const string SQUARE_PLACED = "SQUARE_PLACED";
	private const string TRIANGLE_PLACED = "TRIANGLE_PLACED";
	private const string OCTAGON_PLACED = "OCTAGON_PLACED";
	private const string STAR_PIECE_PICKED_UP = "STAR_PIECE_PICKED_UP";

	/// <summary>
	/// Per-leaf key prefixes; Save appends the leaf's list index, so a leaf's saved entries follow
	/// its slot in topLeaves or bottomLeaves, and reordering those lists changes which leaf gets
	/// which data.
	/// </summary>
	private const string UPPER_LEAF_POSITION = "UPPER_LEAF_POSITION";
	private const string LOWER_LEAF_POSITION = "LOWER_LEAF_POSITION";

	private const string UPPER_LEAF_ROTATION = "UPPER_LEAF_ROTATION";
	private const string LOWER_LEAF_ROTATION = "LOWER_LEAF_ROTATION";

	private const string UPPER_LEAF_PARENT = "UPPER_LEAF_PARENT";
	private const string LOWER_LEAF_PARENT = "LOWER_LEAF_PARENT";

	/// <summary>
	/// Per-wheel key prefix, indexed by position in the name-sorted wheels list.
	/// </summary>
	private const string WHEEL_ROTATION = "WHEEL_ROTATION";

	/// <summary>
	/// IsSecondPartComplete walks both rows using the top row's count, so bottomLeaves must hold at
	/// least as many entries as topLeaves.
	/// </summary>
	public List<WindowWheelLeaf> topLeaves = new List<WindowWheelLeaf>();
	public List<WindowWheelLeaf> bottomLeaves = new List<WindowWheelLeaf>();

	public GameObject pieceRoot;
	public GameObject solvedRoot;

	/// <summary>
	/// Fragments keyed by pieceName ("star", "circle", ...). OnItemMagnifierHit and Load index it
	/// directly with those names, so each shape needs at least one fragment in the scene or the
	/// lookup throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string,List<BlankPiece>> blankPieces = new Dictionary<string,List<BlankPiece>>();
	/// <summary>
	/// Sorted by GameObject name, so indexes are fixed: button digit n maps to wheels[n-1], and the
	/// first half of the list is treated as the top row.
	/// </summary>
	private List<WindowWheel> wheels;

	// Puzzle Pieces
	private bool starPlaced = false;
	private bool circlePlaced = false;
	private bool pentagonPlaced = false;
	private bool squarePlaced = false;
	private bool trianglePlaced = false;
	private bool octagonPlaced = false;

	public GameObject glassStarPiece;
	public AudioClip glassSpin;
	public AudioClip glassPlace;

	private bool solved = false;
	private bool firstTimeOpened = true;

	protected override void OnSceneLoaded() {
		base.OnSceneLoaded();

		MiniGame.Start(SceneManager.Instance.currentScene.ToString());

		// The cheat path needs each of the five shapes either held or already placed; the star is
		// not required and is removed only if it is held.
		if (CheatSystem.Instance.AutoCompletePuzzles) {
            if ((!InventoryManager.Instance.HasItem("in_glassCircle") && !circlePlaced) ||
                (!InventoryManager.Instance.HasItem("in_glassSquare") && !squarePlaced) ||
                (!InventoryManager.Instance.HasItem("in_glassOctagon") && !octagonPlaced) ||
                (!InventoryManager.Instance.HasItem("in_glassTriangle") && !trianglePlaced) ||
                (!InventoryManager.Instance.HasItem("in_glassPentagon") && !pentagonPlaced)){
                //Auto Complete failed, needs pieces
                HUD.Instance.DisplayPopupText("Looks like I need pieces to complete this puzzle!");
            }
            else{
				solved = true;
                InventoryManager.Instance.RemoveItem("in_glassCircle",true);
                InventoryManager.Instance.RemoveItem("in_glassSquare",true);
                InventoryManager.Instance.RemoveItem("in_glassOctagon",true);
                InventoryManager.Instance.RemoveItem("in_glassTriangle",true);
                InventoryManager.Instance.RemoveItem("in_glassPentagon",true);
                if (InventoryManager.Instance.inventoryState.HasItem("in_glassStar")) {
                    InventoryManager.Instance.RemoveItem("in_glassStar", true);
                }
				// Destroys the loose star when it was never collected; the check just below covers
				// the collected case.
				if( !SceneState.activeObjects.ContainsKey(STAR_PIECE_PICKED_UP) ) {
					Destroy(glassStarPiece);
				}
				StartCoroutine(Solve());
			}
		}
		//If the star has been picked up then we need to destroy this thing.
		if( SceneState.activeObjects.ContainsKey(STAR_PIECE_PICKED_UP) ) {
			Destroy(glassStarPiece);
		}
		
		// Must run before Load, which indexes these groups.
		BlankPiece[] tmpBlankPieces = FindObjectsOfType(typeof(BlankPiece)) as BlankPiece[];
		foreach(BlankPiece blankPiece in tmpBlankPieces) {
			if( !blankPieces.ContainsKey(blankPiece.pieceName) ) {
				blankPieces[blankPiece.pieceName] = new List<BlankPiece>();
			}
			blankPieces[blankPiece.pieceName].Add(blankPiece);
		}
		
		WindowWheel[] tmpWheels = FindObjectsOfType(typeof(WindowWheel)) as WindowWheel[];
		List<WindowWheel> tmpWheelList = new List<WindowWheel>(tmpWheels);
		
		// Plain string ordering, so a name ending in 10 sorts before one ending in 2.
		var wheelOrderQuery = from orderWheel in tmpWheelList
						orderby orderWheel.name
						select orderWheel;
		
		wheels = new List<WindowWheel>(wheelOrderQuery);		
		
		// The solved artwork stays hidden until Solve turns it on.
		solvedRoot.SetActiveRecursively(false);
		
		// Load relies on both blankPieces and wheels being filled first.
		Load();
	}

	public override void OnSceneFadeInComplete() {
		base.OnSceneFadeInComplete();

		firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED");
		if (firstTimeOpened) {
			firstTimeOpened = false;
			SceneState.AddObject("FIRST_TIME_OPENED", firstTimeOpened.ToString());

			// The achievement needs all five shapes to be held on the very first opening; the star
			// is not checked.
			if(InventoryManager.Instance.inventoryState.HasItem("in_glassCircle")&&
			   InventoryManager.Instance.inventoryState.HasItem("in_glassOctagon")&&
			   InventoryManager.Instance.inventoryState.HasItem("in_glassPentagon")&&
			   InventoryManager.Instance.inventoryState.HasItem("in_glassSquare")&&
			   InventoryManager.Instance.inventoryState.HasItem("in_glassTriangle"))
			{
				 AchievementSystem.Instance.UnlockAchievement( AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED );
			}
		}
		
		
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry,38);
		
	}
	
	void OnGUIButtonClicked(GUIButton b) {
		// Wheels turn only while the puzzle is unfinished: they are blocked once all six shapes
		// are placed and either the leaves are aligned or solved is set.
		if( !(IsFirstPartComplete() && (IsSecondPartComplete() || solved)) ) {

			if( b.name.Contains("circle_collider"))
			{
				int tmp = -1;
				// Only the last character is parsed, so "circle_collider3" rotates wheels[2]; a
				// single digit reaches at most nine wheels, and a name ending in a non-digit is
				// ignored.
				if( int.TryParse(b.name[b.name.Length-1].ToString(), out tmp)) {
					wheels[tmp-1].Rotate(glassSpin);
				}
			}
		}
	}

	public bool SiblingWheelsBusy(bool topWheel) {
		bool busy = false;
		// Splits the wheels at Count/2. With six wheels, top checks 0..2 and bottom checks 3..5;
		// with five, top checks 0..1 and bottom checks 2..4. The loop stops at the first busy
		// wheel.
		int position = topWheel ? 0 : (wheels.Count/2);
		int end = topWheel ? (wheels.Count/2) : wheels.Count;
		for( int i=position; i<end; i++ ) {
			if( wheels[i].busy ) {
				busy = true;
				break;
			}
		}
		
		return busy;
	}

	/// <summary>
	/// wheelIndex is 1-based: 1 to 3 select the top row, and 4 and up are shifted down by 3 into
	/// the bottom row.
	/// </summary>
	public List<WindowWheelLeaf> GetLeaves( int wheelIndex ) { 
		List<WindowWheelLeaf> result = new List<WindowWheelLeaf>();

		IEnumerable<WindowWheelLeaf> sortedLeaves;
		WindowWheel wheel = wheels[wheelIndex-1];
		if( wheelIndex < 4 ) {
			var leafQuery = from orderLeaf in topLeaves
				orderby orderLeaf.transform.position.x
				select orderLeaf;
			
			// Reversing the ascending x order puts the rightmost leaf at index 0.
			sortedLeaves = leafQuery.Reverse();	
		} else {
			wheelIndex -= 3;
			var leafQuery = from orderLeaf in bottomLeaves
				orderby orderLeaf.transform.position.x
				select orderLeaf;
			
			sortedLeaves = leafQuery.Reverse();	
		}
		
		// Wheel w takes leaves 2w-2 and 2w: wheel 1 gets 0 and 2, wheel 2 gets 2 and 4, wheel 3
		// gets 4 and 6. Neighbouring wheels share an even leaf, and a row needs at least seven
		// leaves for wheel 3.
		result.Add(sortedLeaves.ElementAt(wheelIndex+(wheelIndex-1)-1));
		result.Add(sortedLeaves.ElementAt(wheelIndex+(wheelIndex+1)-1));
		
		// Renumbers the whole row before returning, so every leaf's currentPosition matches its
		// sorted order at call time.
		UpdateLeafPositions(sortedLeaves, wheel);	
		return result;
	}

	public void CheckPiecePositons() {
		// A shape's fragments become interactive only when all of them sit correctly. An empty
		// group counts as in position but has nothing to change.
		foreach(List<BlankPiece> pieces in blankPieces.Values) {
			bool inPosition = true;
			foreach(BlankPiece p in pieces) {
				inPosition = inPosition && p.IsInCorrectPosition();
			}
			
			foreach(BlankPiece p in pieces) {
				InteractiveObject obj = p.GetComponent<InteractiveObject>();
				if(obj != null) {
					obj.disabled = !inPosition;
				}
			}		
		}
		
	}

	public void CheckAnswer() {
		if( IsFirstPartComplete() && IsSecondPartComplete()) {
			solved = true;
			GUIController.Instance.IsActive = false;
			pieceRoot.AddComponent<FadeOut>();
			OnExit();
		}
	}

	private bool IsFirstPartComplete() {
		return starPlaced && circlePlaced && pentagonPlaced 
		&& squarePlaced && trianglePlaced && octagonPlaced;
	}

	/// <summary>
	/// Returns true when topLeaves is empty.
	/// </summary>
	private bool IsSecondPartComplete() {
		for(int i=0; i<topLeaves.Count; i++) {
			if( !topLeaves[i].InCorrectPosition ) { 
				return false;
			}
			if( !bottomLeaves[i].InCorrectPosition ) { 
				return false;
			}
		}
		return true;
	}
	
	private IEnumerator Solve() {
		GUIController.Instance.IsActive = false;
		pieceRoot.SetActiveRecursively(false);
		solvedRoot.SetActiveRecursively(true);
		
		// solvedRoot is activated one frame before its FadeOut is added.
		yield return null;

		solvedRoot.AddComponent<FadeOut>();
		OnExit();
	}

	private void OnExit() {
		// Load checks this flag on later visits to go straight to Solve.
		Chapter3.GetChapterSceneState().AddObject("COMPLETED_WINDOW", "true");
		MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
		
		OnCompleteScene(); // SceneRoot
		
		StartCoroutine(GoBack());
	}
	
	private void OnFlyFinished(object obj) {
		GameObject po = (GameObject)obj;
		// Prefix match, so a flown object whose name extends the star's name still counts. The
		// null check covers a star that has already been destroyed.
		if( (glassStarPiece != null) && po.name.StartsWith(glassStarPiece.name)) {
			SceneState.AddObject(STAR_PIECE_PICKED_UP, "y");
		}
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit hit) {

		string pieceIdentifier = string.Empty;
		
		switch(hit.item.name) {
			case "in_glassStar":
				pieceIdentifier = "star"; 
				starPlaced = true;
				break;
			case "in_glassCircle": 
				pieceIdentifier = "circle"; 
				circlePlaced = true;
				break;
			case "in_glassPentagon": 
				pieceIdentifier = "pentagon"; 
				pentagonPlaced = true;
				break;
			case "in_glassSquare": 
				pieceIdentifier = "square"; 
				squarePlaced = true;
				break;
			case "in_glassTriangle": 
				pieceIdentifier = "triangle"; 
				trianglePlaced = true;
				break;
			case "in_glassOctagon": 
				pieceIdentifier = "octagon"; 
				octagonPlaced = true;
				break;			
		}
		
		AudioSource.PlayClipAtPoint(glassPlace, Vector2.zero);
		// The fragments fade; OnFadeOutComplete removes each one from its group and turns the GUI
		// back on.
		RemoveWholePiece(blankPieces[pieceIdentifier]);
		// Saves right away, before the fragments finish fading; OnFadeOutComplete saves again once
		// a group is empty.
		Save();
	}
	
	public void RemoveWholePiece(List<BlankPiece> pieces) {
		// The GUI stays off until OnFadeOutComplete turns it back on.
		GUIController.Instance.IsActive = false;
		
		foreach (BlankPiece blank in pieces) {
			blank.gameObject.AddComponent<FadeOut>();
		}
	}

	/// <summary>
	/// Returns true whenever the puzzle is unsolved, even when only the popup is shown; DecHint
	/// runs only on the solving path. Unlike the cheat path, this path also requires the star.
	/// </summary>
	protected override bool OnHintUsed() {
		bool result = false;
		if (!solved) {
			result = true;

			if((!InventoryManager.Instance.HasItem("in_glassCircle") && !circlePlaced) ||
               (!InventoryManager.Instance.HasItem("in_glassSquare") && !squarePlaced) ||
               (!InventoryManager.Instance.HasItem("in_glassOctagon") && !octagonPlaced) ||
               (!InventoryManager.Instance.HasItem("in_glassTriangle") && !trianglePlaced) ||
               (!InventoryManager.Instance.HasItem("in_glassPentagon") && !pentagonPlaced) ||
               (!InventoryManager.Instance.HasItem("in_glassStar") && !starPlaced))
               {
                //Auto Complete failed, needs pieces
                HUD.Instance.DisplayPopupText("Looks like I need pieces to complete this puzzle!");
            }
            else{
				solved = true;
				HUD.Instance.DecHint();
                InventoryManager.Instance.RemoveItem("in_glassCircle",true);
                InventoryManager.Instance.RemoveItem("in_glassSquare",true);
                InventoryManager.Instance.RemoveItem("in_glassOctagon",true);
                InventoryManager.Instance.RemoveItem("in_glassTriangle",true);
                InventoryManager.Instance.RemoveItem("in_glassPentagon",true);
                InventoryManager.Instance.RemoveItem("in_glassStar",true);
				StartCoroutine(Solve());
			}
		}
		
		return result;
	}

	protected override bool HasHints() {
		return true;
	}

	
	/// <summary>
	/// Each leaf's currentPosition becomes its index in the sorted row. Odd-index leaves also copy
	/// currentRotation from the WindowWheel on their parent, so they must be parented to a wheel;
	/// even-index leaves keep their own rotation. Both values are then passed to the leaf's child
	/// fragments.
	/// </summary>
	private void UpdateLeafPositions(IEnumerable<WindowWheelLeaf> sortedLeaves, WindowWheel wheel) {
		for(int i=0; i<sortedLeaves.Count(); i++) {
			WindowWheelLeaf leaf = sortedLeaves.ElementAt(i);
			leaf.currentPosition = i;
			
			if (i % 2 != 0)
			{
				leaf.currentRotation = leaf.transform.parent.GetComponent<WindowWheel>().currentRotation;
			}
			
			BlankPiece[] pieces = leaf.GetComponentsInChildren<BlankPiece>();
			foreach(BlankPiece piece in pieces) {
				piece.UpdatePosition(leaf.currentPosition, leaf.currentRotation);
			}
		}
	}

	// Routine for FadeOut component on window
	private void OnFadeOutComplete(GameObject fadeOutGameObject) {
		// Unity's Destroy takes effect at the end of the frame, so the GetComponent lookups below
		// still work on this object.
		Destroy(fadeOutGameObject);
		
		BlankPiece bp = fadeOutGameObject.GetComponent<BlankPiece>();
		if(bp) {
			blankPieces[bp.pieceName].Remove(bp);
			Destroy(bp.gameObject);
			
			// The GUI returns and state is saved only once the last fragment of a shape has faded.
			if( blankPieces[bp.pieceName].Count == 0) {
				GUIController.Instance.IsActive = true;
				Save();
			}
		} else {
			GUIController.Instance.IsActive = true;
		}
		
		if(!solved)
		{
				GUIController.Instance.IsActive = true;
		}
	}
	
	private IEnumerator GoBack() {
		// Gives the completion fades 2.5 seconds before the hallway loads.
		yield return new WaitForSeconds(2.5f);
		
		SceneManager.Instance.OnLoadScene(Scene.house_Hallway, false, true, true, Vignette.None, false, false);
	}

	private void Save() {
		// AddObjectNoSave only stages values; the single SceneState.Save at the end writes all of
		// them together.
		SceneState.AddObjectNoSave(STAR_PLACED, starPlaced.ToString());
		SceneState.AddObjectNoSave(CIRCLE_PLACED, circlePlaced.ToString());
		SceneState.AddObjectNoSave(PENTAGON_PLACED, pentagonPlaced.ToString());
		SceneState.AddObjectNoSave(SQUARE_PLACED, squarePlaced.ToString());
		SceneState.AddObjectNoSave(TRIANGLE_PLACED, trianglePlaced.ToString());
		SceneState.AddObjectNoSave(OCTAGON_PLACED, octagonPlaced.ToString());
		
		for(int i=0; i<topLeaves.Count; i++) {
			// Stores each leaf's world x, its local z rotation and its parent's name, which Load
			// reapplies in that combination.
			SceneState.AddObjectNoSave(UPPER_LEAF_POSITION+i, topLeaves[i].transform.position.x.ToString());
			SceneState.AddObjectNoSave(UPPER_LEAF_ROTATION+i, topLeaves[i].transform.localEulerAngles.z.ToString());
			SceneState.AddObjectNoSave(UPPER_LEAF_PARENT+i, topLeaves[i].transform.parent.name);
			topLeaves[i].Save();
		}
		for(int i=0; i<bottomLeaves.Count; i++) {
			SceneState.AddObjectNoSave(LOWER_LEAF_POSITION+i, bottomLeaves[i].transform.position.x.ToString());
			SceneState.AddObjectNoSave(LOWER_LEAF_ROTATION+i, bottomLeaves[i].transform.localEulerAngles.z.ToString());
			SceneState.AddObjectNoSave(LOWER_LEAF_PARENT+i, bottomLeaves[i].transform.parent.name);
			bottomLeaves[i].Save();
		}
		
		for(int i=0; i<wheels.Count; i++) {
			SceneState.AddObjectNoSave(WHEEL_ROTATION+i, wheels[i].currentRotation.ToString());
		}
		SceneState.Save();
	}
	
	private void Load() {
		if(Chapter3.GetChapterSceneState().hasKey("COMPLETED_WINDOW")) {
			StartCoroutine(Solve());
		} else {
			// Each placed shape's fragments are destroyed and its group cleared, so later position
			// checks and fade handling no longer see them.
			if(SceneState.hasKey(STAR_PLACED)) {
				starPlaced = bool.Parse(SceneState.getValue(STAR_PLACED));
				if(starPlaced) {
					foreach(BlankPiece piece in blankPieces["star"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["star"].Clear();
				}
			}
			if(SceneState.hasKey(CIRCLE_PLACED)) {
				circlePlaced = bool.Parse(SceneState.getValue(CIRCLE_PLACED));
				if(circlePlaced) {
					foreach(BlankPiece piece in blankPieces["circle"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["circle"].Clear();
				}
			}
			if(SceneState.hasKey(PENTAGON_PLACED)) {
				pentagonPlaced = bool.Parse(SceneState.getValue(PENTAGON_PLACED));
				if(pentagonPlaced) {
					foreach(BlankPiece piece in blankPieces["pentagon"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["pentagon"].Clear();
				}
			}
			if(SceneState.hasKey(SQUARE_PLACED)) {
				squarePlaced = bool.Parse(SceneState.getValue(SQUARE_PLACED));
				if(squarePlaced) {
					foreach(BlankPiece piece in blankPieces["square"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["square"].Clear();
				}
			}
			if(SceneState.hasKey(TRIANGLE_PLACED)) {
				trianglePlaced = bool.Parse(SceneState.getValue(TRIANGLE_PLACED));
				if(trianglePlaced) {
					foreach(BlankPiece piece in blankPieces["triangle"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["triangle"].Clear();
				}
			}
			if(SceneState.hasKey(OCTAGON_PLACED)) {
				octagonPlaced = bool.Parse(SceneState.getValue(OCTAGON_PLACED));
				if(octagonPlaced) {
					foreach(BlankPiece piece in blankPieces["octagon"]) {
						Destroy(piece.gameObject);
					}
					blankPieces["octagon"].Clear();
				}
			}
			
			// load wheel rotations
			for(int i=0; i<wheels.Count; i++) {
				if(SceneState.hasKey(WHEEL_ROTATION+i)) {
					// Written from currentRotation.ToString() and parsed back as an int, then
					// applied as the wheel's z angle.
					wheels[i].currentRotation = int.Parse(SceneState.getValue(WHEEL_ROTATION+i));
					Vector3 euler = wheels[i].transform.eulerAngles;
					wheels[i].transform.eulerAngles = new Vector3(euler.x,euler.y,wheels[i].currentRotation);
				}
			}
			
			for(int i=0; i<topLeaves.Count; i++) {
				if(SceneState.hasKey(UPPER_LEAF_POSITION+i)) {
					Vector3 oldPosition = topLeaves[i].transform.position;
					Vector3 oldRotation = topLeaves[i].transform.localEulerAngles;
					// World x is set before reparenting; assigning transform.parent keeps the
					// world position, so x survives. The local rotation set afterwards is relative
					// to the new parent, matching how it was saved. The parent is looked up by
					// name through GameObject.Find, which searches only active objects, so that
					// name must identify the intended active object.
					topLeaves[i].transform.position = new Vector3(float.Parse(SceneState.getValue(UPPER_LEAF_POSITION+i)),oldPosition.y,oldPosition.z);
					topLeaves[i].transform.parent = GameObject.Find(SceneState.getValue(UPPER_LEAF_PARENT+i)).transform;
					topLeaves[i].transform.localEulerAngles = new Vector3(oldRotation.x,oldRotation.y,float.Parse(SceneState.getValue(UPPER_LEAF_ROTATION+i)));
					topLeaves[i].Load();
				}
			}
			for(int i=0; i<bottomLeaves.Count; i++) {
				if(SceneState.hasKey(LOWER_LEAF_POSITION+i)) {
					Vector3 oldPosition = bottomLeaves[i].transform.position;
					Vector3 oldRotation = bottomLeaves[i].transform.localEulerAngles;
					bottomLeaves[i].transform.position = new Vector3(float.Parse(SceneState.getValue(LOWER_LEAF_POSITION+i)),oldPosition.y,oldPosition.z);
					bottomLeaves[i].transform.parent = GameObject.Find(SceneState.getValue(LOWER_LEAF_PARENT+i)).transform;
					bottomLeaves[i].transform.localEulerAngles = new Vector3(oldRotation.x,oldRotation.y,float.Parse(SceneState.getValue(LOWER_LEAF_ROTATION+i)));
					bottomLeaves[i].Load();
				}
			}
		
			// Recomputes which fragments are interactive for the restored layout.
			CheckPiecePositons();
		}
	}
}
