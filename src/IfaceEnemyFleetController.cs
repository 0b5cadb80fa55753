/*
 * HUD panel for the fleets. It holds the fleet labels, the points text, the turn countdown and
 * miniature ship sprites laid out in rows. It also holds an opponent profile that slides in and
 * out. When the countdown drops below zero, a random tile on the opponent's grid that has not been
 * shot yet is fired at through the main scene controller. The machine that owns the turn then
 * sends that shot to the other side. PositionCloneShips has to run before ShowEnemyFleet, and
 * SetEnemyProfile before either ShowEnemyProfile overload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Target = TNet.Target;

public class IfaceEnemyFleetController : MonoBehaviour {

  public tk2dSlicedSprite hudBackground;

  public Text textYourFleet;
  public Text textEnemyFleet;
  public Text textPoints;
  public Text textTimer;

  public List<tk2dSprite> listPlayer1;
  public List<tk2dSprite> listPlayer2;

  public tk2dSprite blobLight;
  private GameObject goEnemyProfile;

  private Vector3 offsetEnemyProfileOut;
  private Vector3 offsetEnemyProfileIn;

  private bool usesTimer;

  private int lastTime;

  /// <summary>
  /// Any negative value means the countdown is stopped. Update only counts down while tTimer is
  /// zero or above.
  /// </summary>
  private float tTimer = -1f;

  void Awake() {
    usesTimer = true;
    textTimer.gameObject.SetActive(false);
  }

  void Start() {
    tk2dCamera camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
    offsetEnemyProfileIn = new Vector3(0, 0, -1);
    // The "out" offset parks the profile one scaled screen height above the panel and 100 units
    // deeper. The "in" offset sits just in front of the panel.
    offsetEnemyProfileOut = new Vector3(0, camera.ScaledResolution.y, 100);

    ShowBackground(false);

    GridController gc = SWGM.shared.msc.opponent.gridController;
    gc.ShowGrid(false);

    textPoints.text = Lang.GetText(SWGM.shared.defaultLocDict, "Points:", "Points:") + " " + 0;
  }

  void Update() {
    // Trace: at tTimer 3.4 the text reads "3.4 s", iTime is 3, and the colour is white with a 1.1
    // pop. At 2.98, iTime becomes 2, the text turns red with a 1.3 pop, and because the whole
    // second changed the pop and the Warn sound fire once.
    if(usesTimer && tTimer >= 0) {

      tTimer -= Time.deltaTime;
      // Crossing zero fires exactly one shot. tTimer stays negative afterwards, so nothing repeats
      // until SetTimer runs again.
      if(tTimer < 0) {
        textTimer.text = string.Empty;
        DoRandomShot();
      } else {
        textTimer.text = tTimer.ToString("0.0") + " s";
        int iTime = (int)tTimer;


        Vector3 scale = new Vector3(1.1f, 1.1f, 1f);

        if(iTime < 3) {
          textTimer.color = Color.red;
          scale = new Vector3(1.3f, 1.3f, 1f);
        } else {
          textTimer.color = Color.white;
        }

        if(iTime != lastTime) {
          lastTime = iTime;
          textTimer.transform.localScale = Vector3.one;
          // Two ping-pong iterations of 0.2 s scale the text up and back down to one.
          Go.to(textTimer.transform, 0.2f, new GoTweenConfig().setIterations(2, GoLoopType.PingPong).vector3Prop("localScale", scale, false));

          if(iTime < 3) {
            MasterAudio.PlaySound("Warn");
          }
        }
      }
    }
  }

  private void DoRandomShot() {
    GridController gc = SWGM.shared.msc.opponent.gridController;

    ArrayList unViewedTiles = new ArrayList();
    // Collects every tile on the opponent grid whose state is still NONE.
    for(int x = 0; x < gc.gridWidth; x++) {
      for(int y = 0; y < gc.gridHeight; y++) {
        if(gc.displayGrid[x, y].state == tileState.NONE) {
          unViewedTiles.Add(gc.displayGrid[x, y]);
        }
      }
    }

    GridTile gridTile = (GridTile)unViewedTiles[UnityEngine.Random.Range(0, unViewedTiles.Count)];
    if(gridTile == null) return;


    MainSceneController msc = SWGM.shared.msc;
    // The index is read before the forced shot and sent with it. The counter only advances on the
    // machine that owns the turn.
    int rpcIdx = msc.rpcNetworkShotIndex;
    msc.GAMELOOP_ForcePlayerShot(gridTile);
    msc.beamController.ShowBeam(false);

    if(msc.opponentDisconnected) return;
    if((SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && msc.curPlayer == msc.player_1) ||
            (SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && msc.curPlayer == msc.player_2)) {

      msc.rpcNetworkShotIndex += 1;

      int x = gridTile.x;
      int y = gridTile.y;

      // Online, wifi and friend games send through UNet or TNet, chosen by useUNetNetworking. Any
      // other game type uses a NetworkView RPC.
      if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == GAMETYPE.GAME_WIFI || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS) {
        if(SWNetworkManager.useUNetNetworking) {
          UNetManager.current.RPC_SendShootAtTile(x, y, rpcIdx);
        } else {
          SWGM.shared.networkManager.tno.Send("RFC_networkPlayerShotAtTile", Target.Others, x, y, rpcIdx);
        }
      } else {
        SWGM.shared.networkManager.GetComponent<NetworkView>().RPC("RPC_networkPlayerShotAtTile", RPCMode.Others, new object[]{x, y, rpcIdx});
      }
    }
  }

  public void HandleShowTimer() {
    // The countdown appears only in online games, or after the opponent has disconnected, and only
    // on the machine whose turn it is. In every other case the text is hidden.
    if(SWGM.shared.gameType == GAMETYPE.GAME_ONLINE || SWGM.shared.gameType == GAMETYPE.GAME_ONLINE_WITH_FRIENDS || SWGM.shared.msc.opponentDisconnected) {
      if(SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 && SWGM.shared.msc.player_1 == SWGM.shared.msc.curPlayer ||
              SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 && SWGM.shared.msc.player_2 == SWGM.shared.msc.curPlayer) {
        textTimer.gameObject.SetActive(true);
        SetTimer();
        return;
      }
    }

    textTimer.gameObject.SetActive(false);
  }

  public void SetTimer() {
    if(usesTimer) {
      tTimer = SWGM.timerRound;
    }
  }

  public void StopTimer() {
    tTimer = -1f;
    textTimer.gameObject.SetActive(false);
    // Killing the tweens stops a pop that is still running from changing the hidden text's scale.
    Go.killAllTweensWithTarget(textTimer.transform);
  }

  /// <summary>
  /// Moves each ship's sprite under this panel at 0.8 scale and lays the sprites out left to right.
  /// When the next sprite would reach maxX, a new row starts, moved up by the tallest height seen.
  /// With an 800-wide background, minX is -206, maxX is 390 and width is 596. The sprites stay
  /// hidden until ShowEnemyFleet shows them.
  /// </summary>
  public void PositionCloneShips(PlayerController thisPlayer) {

    List<tk2dSprite> listTarget = null;
    if(thisPlayer == SWGM.shared.msc.player_1) {
      listTarget = listPlayer1;
    } else {
      listTarget = listPlayer2;
    }
    float globalScale = 1f;
    float currentHeight = 0;
    float playerscale = 0.8f;
    float minX = -(hudBackground.dimensions.x * 0.5f * globalScale) + (194) * globalScale;
    float maxX = (hudBackground.dimensions.x * 0.5f * globalScale) - (10) * globalScale;

    float width = maxX - minX;

    float minY = -(hudBackground.dimensions.y * 0.5f * globalScale) + (37) * globalScale;
    float x = minX;
    float y = minY;

    // The blob light is centred width/2 to the right of the panel's own x. It is stretched to 1.5
    // times that width and to the full background height.
    blobLight.transform.localPosition = new Vector3(transform.localPosition.x + width * 0.5f, 0, blobLight.transform.localPosition.z);
    blobLight.transform.localScale = new Vector3(width / blobLight.GetBounds().size.x * 1.5f, hudBackground.dimensions.y / blobLight.GetBounds().size.y, blobLight.scale.z);

    // Clearing first lets repeated calls rebuild the list rather than add to it.
    listTarget.Clear();
    foreach(GameObject go in thisPlayer.listShips) {
      ShipController sc = go.GetComponent<ShipController>();
      tk2dSprite sp = sc.representingSprite;
      sp.transform.parent = transform;
      sp.scale = new Vector3(playerscale, playerscale, 1f);
      sp.transform.localScale = Vector3.one;
      float spx = sp.GetUntrimmedBounds().size.x;
      float spy = sp.GetUntrimmedBounds().size.y;

      currentHeight = spy > currentHeight ? spy : currentHeight;

      if(x + spx >= maxX) {
        x = minX;
        y += currentHeight;
        currentHeight = 0;
      }

      // anchorPoint moves each sprite inside its slot, as a fraction of the sprite's untrimmed
      // size.
      sp.transform.localPosition = new Vector3(x + spx * sc.anchorPoint.x, y + spy * sc.anchorPoint.y, sp.transform.localPosition.z);
      x += spx;
      sp.gameObject.GetComponent<Renderer>().enabled = false;

      listTarget.Add(sp);
    }
  }

  public void ShowEnemyFleet(bool show) {
    ShowEnemyFleet(show, SWGM.shared.msc.curPlayer);
  }

  public void ShowEnemyFleet(bool show, PlayerController thisPlayer) {

    bool showProfile = false;
    if(showProfile) {
      show = false;
    }
    // The list shown belongs to the other player, not to thisPlayer.
    List<tk2dSprite> list = (thisPlayer == SWGM.shared.msc.player_1) ? listPlayer2 : listPlayer1;

    foreach(tk2dSprite s in list) {
      s.gameObject.GetComponent<Renderer>().enabled = show;

      // Passing true includes inactive children, so sliced sprites hidden earlier are switched
      // back on as well.
      tk2dSlicedSprite[] spritelist = s.transform.GetComponentsInChildren<tk2dSlicedSprite>(true);
      foreach(tk2dSlicedSprite b in spritelist) {
        b.gameObject.SetActive(show);
      }
    }

    int position = 1;
    // Animation positions are numbered from 1 in the order of the opponent's ship list.
    foreach(GameObject go in SWGM.shared.msc.opponent.listShips) {
      ShipController sc = go.GetComponent<ShipController>();
      if(show) {
        sc.StartRepresentingSpriteAnimation(position);
      } else {
        sc.StopRepresentingSpriteAnimation();
      }
      position++;
    }
  }

  public void ShowBackground(bool show) {
    blobLight.GetComponent<Renderer>().enabled = show;
    textYourFleet.enabled = show;
    textEnemyFleet.enabled = show;
    // In hot-seat games, showing leaves the points label as it is. Hiding still turns it off.
    if(show && SWGM.shared.gameType == GAMETYPE.GAME_HOTSEATED) {

    } else {
      textPoints.enabled = show;
    }
    hudBackground.GetComponent<Renderer>().enabled = show;

  }

  public void SetPoints() {
    if(SWGM.shared.gameType != GAMETYPE.GAME_HOTSEATED) {
      textPoints.text = Lang.GetText(SWGM.shared.defaultLocDict, "Points:", "Points:") + " " + SWGM.shared.msc.curPlayer.points;
    }
  }

  public void SetPointsForPlayer(PlayerController player) {
    if(SWGM.shared.gameType != GAMETYPE.GAME_HOTSEATED) {
      textPoints.text = Lang.GetText(SWGM.shared.defaultLocDict, "Points:", "Points:") + " " + player.points;
    }
  }

  /// <summary>
  /// Only network games create the profile. It is read-only, filled with the enemy's data when
  /// there is any, and parked off-screen.
  /// </summary>
  public void SetEnemyProfile() {
    if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE) {
      PlayerController enemyPlayer = SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1 ? SWGM.shared.msc.player_2 : SWGM.shared.msc.player_1;

      goEnemyProfile = (GameObject)Instantiate(Resources.Load("Prefabs/profile"));
      ProfileController pc = goEnemyProfile.GetComponent<ProfileController>();
      pc.isEditable = false;
      if(enemyPlayer.htEnemyData != null) {
        pc.InsertPlayerData(enemyPlayer.htEnemyData);
      }
      goEnemyProfile.transform.parent = this.gameObject.transform;
      goEnemyProfile.transform.localPosition = offsetEnemyProfileOut;
    }

  }

  public void ShowEnemyProfile(bool show) {
    if(show) {
      goEnemyProfile.transform.localPosition = offsetEnemyProfileIn;
    } else {
      goEnemyProfile.transform.localPosition = offsetEnemyProfileOut;
    }
  }

  /// <summary>
  /// Returns true when the current turn belongs to the remote player. In that case it hides the HUD
  /// and grid and slides the profile in. Otherwise both grids and the HUD are restored, the profile
  /// is parked, and the result is false, which is also the result outside network games.
  /// </summary>
  public bool ShowEnemyProfile() {
    if(SWGM.shared.networkPlayer != NETWORKPLAYER.NONE) {
      MainSceneController msc = SWGM.shared.msc;
      if(msc.curPlayer == msc.player_1 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_2 ||
              msc.curPlayer == msc.player_2 && SWGM.shared.networkPlayer == NETWORKPLAYER.PLAYER_1) {
        ShowBackground(false);
        GridController gc = msc.curPlayer.gridController;
        gc.ShowGrid(false);
        gc.ShowGridObjects(false);
        goEnemyProfile.transform.localPosition = offsetEnemyProfileIn;

        return true;
      } else {
        ShowBackground(true);
        GridController gc = msc.player_1.gridController;
        gc.ShowGrid(true);
        GridController gc2 = msc.player_2.gridController;
        gc2.ShowGrid(true);
        gc.ShowGridObjects(true);
        gc2.ShowGridObjects(true);

        goEnemyProfile.transform.localPosition = offsetEnemyProfileOut;
      }
    }
    return false;
  }
}
