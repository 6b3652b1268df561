/*
 * Runs a category find-and-seek round in the fish scene and checks what it shows and saves. Fish
 * returns a builder that Play and Relaunch run to make the scene: one category object per name
 * with its objects, and the scene's own script. Every object the builder makes goes into the
 * shared objects map by name, so the tests can collect objects by name. Labels reads the HUD's
 * category labels, and the tests check their counts and positions, the saved values, what
 * finishing the round brings and what a relaunch restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CategoryFindAndSeekTests : HiddenObjectTest
{
	/// <summary>
	/// Refilled each time the builder runs, so after Relaunch it holds the new scene's objects. An
	/// object the restored round removed then compares equal to null.
	/// </summary>
	readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	/// <summary>
	/// The fish scene as it holds its round: each category an object with its objects under it,
	/// and the scene's own script with its bottle and fuse.
	/// </summary>
	Action Fish(int categoriesToFind, int inFirst, params string[] categories)
	{
		return () =>
		{
			GameObject root = new GameObject("sub_fish");
			CategoryFindAndSeekScene round = root.AddComponent<CategoryFindAndSeekScene>();
			round.OurSceneName = Scene.sub_fish;
			round.categoriesToFind = categoriesToFind;
			// Without this, names left from the previous build would point at the old scene's
			// objects.
			objects.Clear();
			for (int c = 0; c < categories.Length; c++)
			{
				// The category object is named with a trailing "s" (for example "Shells"). That
				// same word appears in the save key FOUND_OBJECTS_IN_Shells and in the saved
				// chosen category.
				FindAndSeekCategory category = Child(root, categories[c] + "s").AddComponent<FindAndSeekCategory>();
				// The asserted texts ("1 Key", "2 Shells", "0 Shells") show the count in place of
				// "#", with the singular name for a count of one.
				category.singularName = "# " + categories[c];
				category.pluralName = "# " + categories[c] + "s";
				// One object more in each category than in the one before.
				for (int i = 0; i < inFirst + c; i++)
				{
					string name = "cf_" + categories[c] + i;
					// Categories form columns at x = -500 + 150c, and their objects run down at y
					// = 200 - 150i. For example, "cf_Shell1" sits at (-350, 50).
					objects[name] = Item<FindAndSeekCategoryObject>(category.gameObject, name, -500f + 150f * c, 200f - 150f * i).gameObject;
				}
			}
			sub_Fish fish = root.AddComponent<sub_Fish>();
			fish.MessageInABottleParent = Child(root, "messageInABottle");
			fish.BottleMessage = Child(Child(fish.MessageInABottleParent, "bottle"), "bottleMessage");
			fish.BottleEmpty = Child(fish.MessageInABottleParent, "bottleEmpty");
			fish.Message = Child(fish.MessageInABottleParent, "message");
			fish.bottleBackground = Child(root, "bottleBackground");
			fish.BottleToCollect = Child(root, "bottleToCollect");
			fish.Fuse = Child(root, "fuse", 300f, -200f);
			fish.Fuse.AddComponent<Animation>();
		};
	}

	static GameObject[] Labels()
	{
		// Slots with no category to show are null, as labels[2] is here.
		return Hud.minigameMount.GetComponentInChildren<CategoryFindAndSeekHUD>().findAndSeekGameObjects;
	}

	[Fact]
	public void CountsPerCategoryGoDownAsObjectsFlyToThemAndTheLastFindFinishes()
	{
		Play(Scene.sub_fish, Fish(2, 1, "Key", "Shell"));

		GameObject[] labels = Labels();
		Assert.Equal(new[] { "1 Key", "2 Shells" }, labels.Take(2).Select(TextOf));
		Assert.True(labels[2] == null);
		Assert.Equal(new[] { -317.7944f, -361.4871f }, labels.Take(2).Select(label => label.transform.localPosition.y));

		Vector2 shellsOnScreen = OnHudScreen(labels[1].transform.position);
		// Collect's result must be the screen point of the Shells label, which is where the
		// collected shell goes.
		AssertSamePoint(shellsOnScreen, Collect(objects["cf_Shell0"]));
		Assert.Equal("1 Shell", TextOf(labels[1]));
		Collect(objects["cf_Shell1"]);
		Engine.Run(1f);
		Assert.Equal("0 Shells", TextOf(labels[1]));
		// The one row left moves to the middle.
		Assert.Equal(-338.8651f, labels[0].transform.localPosition.y);
		// Found object names are saved in the order they were found, joined by ":".
		Assert.Equal("cf_Shell0:cf_Shell1", Saved(Scene.sub_fish).getValue("FOUND_OBJECTS_IN_Shells"));
		Assert.Equal("", Message());

		Collect(objects["cf_Key0"]);

		// The scene's own script gets CategoryFindAndSeekFinished.
		Assert.Equal("Now Collect the Fuse", Message());
		Assert.NotNull(GameObject.Find("fuse").GetComponent<CollectibleInventoryItem>());
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED));
		AssertNoExceptions();
	}

	[Fact]
	public void TheNextLaunchRestoresTheChosenCategoryWithoutTheFoundObjects()
	{
		// Fish(1, 2, ...) gives Key 2 objects, Shell 3 and Coin 4, and the round picks one
		// category.
		Play(Scene.sub_fish, Fish(1, 2, "Key", "Shell", "Coin"));
		string chosen = Saved(Scene.sub_fish).getValue("CATEGORIES_TO_FIND");
		// TrimEnd turns "Shells" into "Shell", so the prefix "cf_Shell" picks out cf_Shell0 to
		// cf_Shell2.
		string[] inChosen = objects.Keys.Where(name => name.StartsWith("cf_" + chosen.TrimEnd('s'))).ToArray();
		Assert.Equal(inChosen.Length + " " + chosen, TextOf(Labels()[0]));
		Collect(objects[inChosen[0]]);

		Relaunch(Scene.sub_fish, Fish(1, 2, "Key", "Shell", "Coin"));
		Assert.Equal(chosen, Saved(Scene.sub_fish).getValue("CATEGORIES_TO_FIND"));
		Assert.True(objects[inChosen[0]] == null);
		string left = (inChosen.Length - 1) + " " + chosen;
		// Key started with 2 objects, so the string "1 Keys" is trimmed to the singular form.
		// Shells would read "2 Shells".
		Assert.Equal(inChosen.Length == 2 ? left.TrimEnd('s') : left, TextOf(Labels()[0]));
		// Only the chosen category's objects can be touched.
		Assert.All(objects.Where(o => o.Value != null), o => Assert.Equal(inChosen.Contains(o.Key), o.Value.collider != null));
		AssertNoExceptions();
	}
}
