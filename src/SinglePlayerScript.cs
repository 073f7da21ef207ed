/*
 * Runs a single-player match of three tanks, with green as the player and blue and red driven by
 * AI, on top of the scores in ManagerScript. When the scene with index 2 loads, it resets the dead
 * flags and activePlayers, builds the labyrinth and spawns the tanks, then after one second
 * removes the loading screen and turns on the controls. Update waits until at most one tank is
 * left. After two seconds the round goes to the first colour still alive, and the scene then
 * reloads for another round or the match ends through QuitGame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SinglePlayerScript : ManagerScript
{
    public static SinglePlayerScript instance;
    private bool isRoundStarted;

    void Awake()
    {
        // Setting instance makes isSinglePlayerMode true for every ManagerScript; the round
        // counter starts at 1.
        instance = this;
        roundNumber = 1;
    }

    void OnLevelWasLoaded(int level)
    {
        if (level == 2)
        {
            // Three matches the tanks spawned by CreateTanks; SetPlayerDead lowers the count.
            activePlayers = 3;

            isGreenDead = isBlueDead = isRedDead = false;
            InitializationScript.ins.enabled = false;
            InitializationScript.ins.pingText.enabled = false;
            InitializationScript.ins.DesignScene();
            InitializationScript.ins.CreateLabyrint();
            CreateTanks();

            StartCoroutine(WaitAndDestroyLoadingScreen(1));
        }
    }

    void Update()
    {
        // isRoundStarted is cleared before the coroutine starts, so the round ends once even
        // though Update keeps running.
        if (isRoundStarted == true)
            if (activePlayers <= 1)
            {
                isRoundStarted = false;
                StartCoroutine(WaitAndReloadLevel(2));
            }
    }

    void CreateTanks()
    {
        Transform _labyrinth = InitializationScript.ins.labyrinth;
        // Spawn points Position1, Position2 and Position3 map to green, blue and red.
        Transform _localPosGreen = _labyrinth.FindChild("Position1");
        Transform _localPosBlue = _labyrinth.FindChild("Position2");
        Transform _localPosRed = _labyrinth.FindChild("Position3");

        // All three tanks, AI included, use the player's selected model and its life and armor
        // values.
        byte tankModel = UserData.SELECTED_TANK;

        SpawnTank(_localPosGreen.localPosition, _localPosGreen.eulerAngles.z, TankColors.Green, UserData.ins.GetValueForTankInfo(tankModel, UpGun.Life), UserData.ins.GetValueForTankInfo(tankModel, UpGun.Armor), tankModel);
        SpawnTank(_localPosBlue.localPosition, _localPosBlue.eulerAngles.z, TankColors.Blue, UserData.ins.GetValueForTankInfo(tankModel, UpGun.Life), UserData.ins.GetValueForTankInfo(tankModel, UpGun.Armor), tankModel);
        SpawnTank(_localPosRed.localPosition, _localPosRed.eulerAngles.z, TankColors.Red, UserData.ins.GetValueForTankInfo(tankModel, UpGun.Life), UserData.ins.GetValueForTankInfo(tankModel, UpGun.Armor), tankModel);
    }

    void SpawnTank(Vector2 localPos, float rot, TankColors tankColor, byte tankLife, byte tankArmor, byte _tankModel)
    {
        // A model byte that matches no case falls through to the default Tank0 prefab.
        var enumTankModel = (TankModel)_tankModel;
        string colorName = "Green";
        string objectName = string.Empty;
        GameObject tankOb = null;

        switch (tankColor)
        {
            case TankColors.Green:  colorName = "Green"; objectName = "TankPlayerGreen(Clone)"; break;
            case TankColors.Blue:   colorName = "Blue"; objectName = "TankPlayerBlue(Clone)"; break;
            case TankColors.Red:    colorName = "Red"; objectName = "TankPlayerRed(Clone)"; break;
            default: break;
        }

        switch (enumTankModel)
        {
            // The prefab path joins the model number and the colour name; for example, Tiger_2 and
            // Blue give "Tanks/Tank2Blue".
            case TankModel.Panzer_0: tankOb = Resources.Load<GameObject>("Tanks/Tank0" + colorName); break;
            case TankModel.Iraqi_1: tankOb = Resources.Load<GameObject>("Tanks/Tank1" + colorName); break;
            case TankModel.Tiger_2: tankOb = Resources.Load<GameObject>("Tanks/Tank2" + colorName); break;
            case TankModel.Nemesis_3: tankOb = Resources.Load<GameObject>("Tanks/Tank3" + colorName); break;
            case TankModel.Angel_4: tankOb = Resources.Load<GameObject>("Tanks/Tank4" + colorName); break;
            case TankModel.Rocketeer_5: tankOb = Resources.Load<GameObject>("Tanks/Tank5" + colorName); break;
            default: tankOb = Resources.Load<GameObject>("Tanks/Tank0" + colorName); break;
        }

        GameObject tank = Instantiate(tankOb, localPos, Quaternion.Euler(0, 0, rot));
        Destroy(tank.GetComponent<PhotonView>());
        // The name depends only on the colour, whichever model prefab was loaded.
        tank.name = objectName;
        tank.transform.SetParent(InitializationScript.ins.labyrinth);

        // Instantiate placed the tank at localPos in world space, and SetParent keeps that world
        // position, so the local offset is set again here.
        tank.transform.localPosition = localPos;
        tank.transform.localScale = Vector3.one;
        tank.GetComponent<TankPlayerScript>().tankLife = tankLife;
        tank.GetComponent<TankPlayerScript>().tankArmor = tankArmor;

        if (tankColor != TankColors.Green)
        {
            // Only AI tanks add their life to totalTanksLife.
            ManagerScript.ins.totalTanksLife += tankLife;
            tank.GetComponent<TankPlayerScript>().SetForAI();
            tank.tag = "TankEnemy";
        }
        else
        {
            InitializationScript.ins.tankPlayer = tank;

            tank.GetComponent<TankPlayerScript>().SetForSinglePlayer();

            GameObject myTankCircle = Instantiate<GameObject>(InitializationScript.ins.myTankShow);
            myTankCircle.transform.parent = tank.transform;
            // Sibling index 2 is where WaitAndDestroyLoadingScreen looks, through GetChild(2), for
            // the MyTankShowScript marker.
            myTankCircle.transform.SetSiblingIndex(2);
            myTankCircle.transform.localPosition = new Vector3(0, 0.1f, 0);
            myTankCircle.transform.localScale = Vector3.one;
            myTankCircle.transform.localRotation = Quaternion.identity;

            Color col = Color.white;
            switch (tankColor)
            {
                // Colour channels are in the 0..1 range; since only green reaches this branch, the
                // green colour is the one applied.
                case TankColors.Green:  col = new Color(0.18039215686f, 0.67058825882f, 0.38431372549f); break;
                case TankColors.Blue:   col = new Color(0.05882352941f, 0.47843137254f, 0.67058825882f); break;
                case TankColors.Red:    col = new Color(0.82745098039f, 0.21960784314f, 0.22745098039f); break;
                default: break;
            }

            myTankCircle.GetComponent<SpriteRenderer>().color = col;
        }
    }

    IEnumerator WaitAndDestroyLoadingScreen(float duration)
    {
        yield return new WaitForSeconds(duration);

        Destroy(GameObject.Find("LoadingScreen"));
        // Starts the blink on the player's marker, which depends on the marker being child 2.
        StartCoroutine(InitializationScript.ins.tankPlayer.transform.GetChild(2).GetComponent<MyTankShowScript>().EffectCoroutine());
        GameObject.Find("Joystick").GetComponent<JoystickScript>().canBeUsed = true;
        GunsCreatorScript.ins.StartGenerateGuns();
        GunsScript.ins.SetCanShotToTrue();
        // The round counts as started only now, so Update cannot end it during loading.
        isRoundStarted = true;
        AdMobAds.ins.RequestInterstitial();
        AdMobAds.ins.RequestRewardBasedVideo();
    }

    IEnumerator WaitAndReloadLevel(float duration)
    {
        yield return new WaitForSeconds(duration);

        // Green is checked first; if every tank is dead no score is given, and if only one is
        // alive it gets the round.
        if (isGreenDead == false) 
        { 
            greenScore++;

            // When the local player takes the round, a usedWeapons count of exactly 4 sets the
            // all-weapons flag.
            if (myPlayer == TankColors.Green && usedWeapons.Count == 4)
                iUsedAllWeaponsAndIWinARound = true;
        }
        else
        if (isBlueDead == false) 
        { 
            blueScore++;

            if (myPlayer == TankColors.Blue && usedWeapons.Count == 4)
                iUsedAllWeaponsAndIWinARound = true;
        }
        else
        if (isRedDead == false) 
        { 
            redScore++;

            if (myPlayer == TankColors.Red && usedWeapons.Count == 4)
                iUsedAllWeaponsAndIWinARound = true;
        }

        if (isMatchOver == false)
        {
            // Another round loads GameScene again; usedWeapons is kept per round, so it is cleared
            // here and the round number advances.
            PhotonNetwork.LoadLevel("GameScene");

            usedWeapons.Clear();
            roundNumber++;
        }
        else QuitGame();
    }

    public void QuitGame()
    {
        // The winner and iLoosed are set before GameOverScene loads; after a quit from the pause
        // menu, no score may be 5 and myPlayer becomes the winner.
        SetWinner();

        PhotonNetwork.LoadLevel("GameOverScene");
    }
}
