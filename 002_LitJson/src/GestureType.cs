/// <summary>
/// The gesture tutorials, each played from the prefab Prefabs/Hand_Gestures/{name}. The values run
/// from 0 without gaps, since GestureTutorialPlayer keeps one saved flag per value by index; new
/// values go at the end.
/// </summary>
public enum GestureType
{
	Zoom_In,
	Pan,
	Zoom_Out,
	List_Item,
	Item_Collect,
	Open_Inventory,
	Hint_Tablet,
	Hint_Phone,
	Item_Combine,
	Use_Item,
	Look_Closer_Tablet,
	Look_Closer_Phone,
	Back_Tablet,
	Back_Phone,
	Menu_Tablet,
	Menu_Phone,
	Logbook_Change_Page,
	Sub_Trunk,
	Sub_Radio,
	Beach_Crate,
	Beach_Elevator_Dial,
	Beach_Elevator_Slider,
	House_Door_Dials,
	House_Door_Crank,
	House_Lever_Lever,
	House_Lever_Key,
	Cave_Delia_Cloud_Wheel
}
