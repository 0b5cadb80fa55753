// MainScene's prefabs (hit and miss markers, the ships' HUD sprites, the results page, the promotion
// layer, the save window, the chat panel) and the ships of every series, built in code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
	// A ship's footprint: width and height in tiles, and its anchorPoint, which picks the tile its
	// origin sits on (ShipController.SetNormalizedShipPoints); the sprite and collider are centred on
	// the footprint. PlayerController.PositionShipsInGrid puts every ship of a series inside the board.
	class Hull { public string name; public int w, h; public Vector2 anchor; }
	static Hull H(string name, int w, int h, float ax, float ay) { return new Hull { name = name, w = w, h = h, anchor = new Vector2(ax, ay) }; }
	static readonly Dictionary<string, Hull[]> fleets = new Dictionary<string, Hull[]>
	{
		{ "FleetBattle", new[] { H("ship_Carrier", 1, 6, .5f, .25f), H("ship_Battleship", 1, 5, .5f, .5f), H("ship_Cruiser", 1, 4, .5f, .25f),
			H("ship_Submarine", 1, 4, .5f, .25f), H("ship_Destroyer", 1, 3, .5f, .5f), H("ship_Patrolboat", 1, 2, .5f, .25f) } },
		{ "AirBattle", new[] { H("ship_Carrier", 2, 3, .25f, 0), H("ship_Battleship", 1, 5, .5f, .25f), H("ship_Cruiser", 2, 2, .25f, 0),
			H("ship_Submarine", 1, 4, .5f, 0), H("ship_Destroyer", 1, 3, .5f, 0), H("ship_Patrolboat", 1, 2, .5f, .5f) } },
		{ "SpaceBattle", new[] { H("ship_Carrier", 3, 2, .5f, .25f), H("ship_Battleship", 1, 5, .5f, .25f), H("ship_Cruiser", 1, 4, .5f, .25f),
			H("ship_Submarine", 2, 2, .25f, .25f), H("ship_Destroyer", 1, 3, .5f, .5f), H("ship_Patrolboat", 2, 1, .25f, .5f) } },
	};

	// A ship: tagged "ship", a sprite over its footprint (less a 2-unit margin) centred on the
	// footprint, a renderer, a box collider of the same size (the game measures the footprint by
	// raycasting it at each tile centre) and the ShipController.
	static GameObject Ship(Hull hull, Transform parent)
	{
		GameObject go = Build.Obj(hull.name, parent, 0, 0, -1);
		go.tag = "ship";
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.size = new Vector2(hull.w * Tile - 4, hull.h * Tile - 4);
		int cx = Mathf.FloorToInt(hull.w * hull.anchor.x), cy = Mathf.FloorToInt(hull.h * hull.anchor.y);
		sprite.offset = new Vector2(((hull.w - 1) / 2f - cx) * Tile, ((hull.h - 1) / 2f - cy) * Tile);
		go.AddComponent<MeshRenderer>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(sprite.size.x, sprite.size.y, 2);
		box.center = sprite.offset;
		ShipController sc = go.AddComponent<ShipController>();
		sc.anchorPoint = hull.anchor;
		sc.aiListShipPatterns = new List<AIShipPattern>();
		sc.normalizedShipPoints = new List<Vector2>();
		sc.listRepresentingSpriteHitPoints = new List<tk2dSlicedSprite>();
		return go;
	}

	static void RegisterMainPrefabs()
	{
		Show.Sections.Add(Boards);
		foreach (var fleet in fleets.Where(f => f.Key != "FleetBattle"))
			foreach (Hull h in fleet.Value) Resources.Register("Ships/" + fleet.Key + "/" + h.name, () => Ship(h, null));
		Resources.Register("Prefabs/Hit", () =>
		{
			GameObject go = Build.Obj("Hit", null, 0, 0, -2);
			go.tag = "gridobject";
			HitPointController hp = Build.Add<HitPointController>(go);
			foreach (tk2dSprite s in new[] { hp.circle, hp.hitpoint, hp.glow }) s.size = new Vector2(20, 20);
			return go;
		});
		Resources.Register("Prefabs/Miss", () =>
		{
			GameObject go = Build.Obj("Miss", null, 0, 0, -2);
			go.tag = "gridobject";
			Build.Add<MissController>(go).cross.size = new Vector2(16, 16);
			return go;
		});
		Resources.Register("Prefabs/BSSprite", () =>
		{
			tk2dSprite s = Build.Obj("BSSprite", null).AddComponent<tk2dSprite>();
			s.size = new Vector2(20, 60);
			return s.gameObject;
		});
		Resources.Register("Prefabs/BSShipHitPoint", () =>
		{
			tk2dSlicedSprite s = Build.Obj("BSShipHitPoint", null).AddComponent<tk2dSlicedSprite>();
			s.dimensions = new Vector2(18, 18);
			return s.gameObject;
		});
		Resources.Register("Prefabs/PromotionPage", PromotionPage);
		Resources.Register("Prefabs/layerPromotion", () =>
		{
			GameObject go = Build.Obj("layerPromotion", null);
			PromotionLayerController l = Build.Add<PromotionLayerController>(go);
			Place(l.textPromoted, "Promoted!", 0, 60);
			Place(l.textRank, "", 0, 20);
			Place(l.textNextRank, "Next rank:", -80, -20);
			Place(l.textNextRankName, "", 80, -20);
			Art(l.iconRank);
			return go;
		});
		Resources.Register("Prefabs/WindowSaveSetup", () =>
		{
			GameObject go = Build.Obj("WindowSaveSetup", null);
			Build.Add<WindowSaveSetup>(go);
			string[] methods = { "SaveSlot1", "SaveSlot2", "SaveSlot3", "Cancel" };
			for (int i = 0; i < methods.Length; i++)
				Build.Label("Text", Build.Button("Button" + methods[i], go.transform, go, methods[i], 0, 90 - 60 * i).transform, i < 3 ? "Save in slot " + (i + 1) : "Cancel");
			return go;
		});
		Resources.Register("Prefabs/SLChatLine", ChatLine);
	}

	// The results page: result, total, the profile card with its points bar, and the buttons.
	static GameObject PromotionPage()
	{
		GameObject go = Build.Obj("PromotionPage", null);
		PromotionPageController p = go.AddComponent<PromotionPageController>();
		Profile(Build.Obj("Profile", go.transform, 0, -60), false);
		Build.Fill(p);
		p.bgEffect.size = new Vector2(512, 512);
		Place(p.textResult, "", 0, 220);
		Place(p.textTotal, "Total:", -60, 150);
		Place(p.valueTotal, "0", 60, 150);
		Wired(p.buttonPlayAgain, go, "buttonPlayAgainCallback", "Play Again", -120, -260);
		Wired(p.buttonContinue, go, "buttonContinueCallback", "Continue", 120, -260);
		Wired(p.buttonEnemyGrid, go, "buttonToggleScaleEnemyGrid", null, 330, 0);
		p.goEnemyGridFrame.transform.SetParent(p.buttonEnemyGrid.transform, false);
		return go;
	}

	static void Wired(tk2dUIItem item, GameObject target, string method, string label, float x, float y)
	{
		Build.Wire(item, target, method).transform.localPosition = new Vector3(x, y, -1);
		if (label != null) Build.Label("Text", item.transform, label);
	}

	// The quick chat panel: four tabs (three of lines, one of emoji), the list with its two row
	// templates, send and close.
	static GameObject ChatLine()
	{
		GameObject go = Build.Obj("SLChatLine", null);
		SLChatLine c = go.AddComponent<SLChatLine>();
		c.scrollableArea = Build.Obj("ScrollableArea", go.transform).AddComponent<tk2dUIScrollableArea>();
		c.scrollableArea.contentContainer = Build.Obj("Content", c.scrollableArea.transform);
		c.templateButton = ChatRow("Line", c.scrollableArea.contentContainer.transform, go, 300, 40);
		c.templateEmojiButton = ChatRow("Emoji", c.scrollableArea.contentContainer.transform, go, 50, 50);
		c.tabs = Enumerable.Range(1, 4).Select(i =>
		{
			TabController tab = Build.Add<TabController>(Build.Obj("Tab" + i, go.transform, -150 + 60 * i, 0));
			Art(tab.icon);
			Build.Wire(tab.gameObject.AddComponent<tk2dUIItem>(), go, "Tab" + i);
			tab.gameObject.AddComponent<BoxCollider>();
			return tab;
		}).ToArray();
		Build.Fill(c);
		Wired(c.buttonSend, go, "ButtonSend", "Send", 220, -50);
		Build.Button("ButtonClose", go.transform, go, "ButtonClose", 220, 0, 40, 40);
		return go;
	}

	static GameObject ChatRow(string name, Transform parent, GameObject panel, float w, float h)
	{
		GameObject row = Build.Obj(name, parent, 0, -50);
		row.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		Build.Wire(row.AddComponent<tk2dUIItem>(), panel, "ButtonListElement");
		DefaultListEntry e = Build.Add<DefaultListEntry>(row);
		Art(e.imageIcon);
		Art(e.imageIcon2);
		return row;
	}
}
