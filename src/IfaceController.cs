/*
 * Save and load menu for three slots. Save writes the current player's ship positions as a JSON
 * object keyed by ship name into an encrypted file, "slotN.slt". Load reads that object back and
 * hands each ship its own entry. Slot labels that have a file are tinted with the highlight
 * colour, at start and after each save. ShowInterface shows or hides every menu button, and when
 * hiding it returns the divider to its starting position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PrinoroMiniJSON;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class IfaceController : MonoBehaviour {

  public List<tk2dUIItem> listButtons;
  public List<Text> textSlotButtons;

  private Vector3 dividerPosition;
  private DividerController div; 
  private ES2Settings _sgSettings;

  /// <summary>
  /// Built once on first use with encryption turned on. Save and Load share it, so a slot can only
  /// be read back with the same settings it was written with.
  /// </summary>
  private ES2Settings sgSettings {
    get {
      if (_sgSettings == null) {
        _sgSettings = new ES2Settings();
        _sgSettings.encrypt = true;
        _sgSettings.encryptionPassword = "ENCRYPTION_PASSWORD";
      }
      return _sgSettings;
    }
  }

  void Start() {
    // Requires a scene object named "Divider". Its starting local position is kept so that hiding
    // the interface can put it back.
    div = GameObject.Find("Divider").GetComponent<DividerController>();
    dividerPosition = div.gameObject.transform.localPosition;
    ShowInterface(false);

    // textSlotButtons index 0, 1 and 2 match slots 1, 2 and 3.
    if(ES2.Exists("slot1.slt"))
      textSlotButtons[0].color = SWGM.colorHighlight;
    if(ES2.Exists("slot2.slt"))
      textSlotButtons[1].color = SWGM.colorHighlight;
    if(ES2.Exists("slot3.slt"))
      textSlotButtons[2].color = SWGM.colorHighlight;
  }

  void Update() {

  }

  public void ShowInterface(bool show) {
    SWDebug.Log("Show Interface:" + show);
    foreach(tk2dUIItem button in listButtons) {
      // Turning off the collider and the item component keeps hidden buttons from taking clicks.
      // Their child renderers and texts are hidden too.
      button.GetComponent<Collider>().enabled = show;
      button.enabled = show;
      Renderer[] rlist = button.GetComponentsInChildren<Renderer>();
      foreach(Renderer r in rlist) {
        r.enabled = show;
      }
      Text[] tlist = button.GetComponentsInChildren<Text>();
      foreach(Text t in tlist) {
        t.enabled = show;
      }
    }

    if(show) {

    } else {
      // div is only assigned in Start, so an earlier call leaves the divider alone.
      if(div != null) {
        div.gameObject.transform.localPosition = dividerPosition;
      }
    }
  }

  public void SaveSlot1() {
    Save(1);
  }

  public void SaveSlot2() {
    Save(2);
  }

  public void SaveSlot3() {
    Save(3);
  }

  public void LoadSlot1() {
    Load(1);
  }

  public void LoadSlot2() {
    Load(2);
  }

  public void LoadSlot3() {
    Load(3);
  }

  public void OpenSaveSetupWindow() {
    SWGM.shared.ShowSaveSetupWindow();
  }

  /// <summary>
  /// Slot 2 becomes "slot2.slt". Ship names must be unique, because Hashtable.Add throws on a
  /// repeated key.
  /// </summary>
  public void Save(int slotnumber) {
    string slotname = "slot" + slotnumber + ".slt";

    string str = "";

    PlayerController pc = SWGM.shared.msc.curPlayer;

    Hashtable allData = new Hashtable();
    foreach(GameObject go in pc.listShips) {
      ShipController sc = go.GetComponent<ShipController>();
      allData.Add(sc.name, sc.GetShipPositionData());
    }

    str = Json.Serialize(allData);

    // The "?tag=data" suffix addresses a tagged entry inside the slot file. Load reads the same
    // tag back.
    ES2.Save(str, slotname+"?tag=data", sgSettings);

    textSlotButtons[slotnumber-1].color = SWGM.colorHighlight;
  }

  /// <summary>
  /// A missing file only plays a warning. The top-level JSON must be an object. Ships whose name is
  /// absent are logged and left in place. Saved entries that match no current ship are ignored.
  /// </summary>
  public void Load(int slotnumber) {
    string slotname = "slot" + slotnumber + ".slt";

    if(!ES2.Exists(slotname)) {
      MasterAudio.PlaySound("Warn");
      return;
    }


    PlayerController pc = SWGM.shared.msc.curPlayer;

    string str = ES2.Load<string>(slotname+"?tag=data", sgSettings );
    var positions = (Dictionary<string,object>)Json.Deserialize(str);

    foreach(GameObject go in pc.listShips) {
      ShipController sc = go.GetComponent<ShipController>();
      if(positions.ContainsKey(sc.name)) {
        sc.SetShipPositionByData((Dictionary<string, object>)positions[sc.name]);
      } else {
        Debug.LogError("No key: " + sc.name + " found!");
      }
    }

    MasterAudio.PlaySound("ScrollIn");

  }


}
