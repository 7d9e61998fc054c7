/*
 * Sets up a game scene: on Start it picks the world-generator component that matches the static
 * currentWorldType, then runs a startup coroutine. The coroutine starts the fever controller,
 * pre-initializes IngameController, waits for the generator to finish initializing, starts it, and
 * winds down the loading screen. It then plays the running BGM and the start animation. Exercise
 * mode starts the game and tutorial at once; other modes wait one second and then start the normal
 * game flow. The static fields outlive scene loads and hold the selection the scene begins with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class GameInitializer : SceneSingleton<GameInitializer>
{
    public SkeletonAnimation startAnimation;

    public IngameController ingameController;
    public static int currentRegionIndex;
    public static int currentSubLvIndex;
    public static int currentDiffIndex;

    public GameObject worldGeneratorObject;
    protected WorldGenerator worldGenerator;
    public WorldGenerator WorldGenerator
    {
        get
        {
            return worldGenerator;
        }
    }


    public static WorldType currentWorldType = WorldType.Fixed;


    public static GameObject BossPrefab
    {
        get;
        set;
    }
    // Use this for initialization
    private void Start()
    {
        // Any WorldType not matched below leaves worldGenerator unassigned.
        if (currentWorldType == WorldType.Endless)
        {
            worldGenerator = worldGeneratorObject.GetComponent<EndlessWorldGenerator>();
        }
        else if (currentWorldType == WorldType.Fixed)
        {
            worldGenerator = worldGeneratorObject.GetComponent<FixedWorldGenerator>();
        }
        else if (currentWorldType == WorldType.Tutorial)
        {
            worldGenerator = worldGeneratorObject.GetComponent<FixedWorldGenerator>();
            // Tutorial reuses the fixed generator but overrides its destroyDistance with 350.
            worldGenerator.destroyDistance = 350f;
        }
        else if (currentWorldType == WorldType.Classic)
        {
            worldGenerator = worldGeneratorObject.GetComponent<ClassicEndlessWorldGenerator>();
        }
        else if (currentWorldType == WorldType.Match)
        {
            worldGenerator = worldGeneratorObject.GetComponent<MatchEndlessWorldGenerator>();
        }
        StartGame();
    }

    protected void StartGame()
    {
        StartCoroutine(InitializeNormalGameFlowSequence());
    }

    protected IEnumerator InitializeNormalGameFlowSequence()
    {
        SceneSingleton<FeverController>.Instance.StartFeverController();
        ingameController.PreInitialize();
        // StartGenerator runs only after InitializeSequence has fully completed.
        yield return StartCoroutine(worldGenerator.InitializeSequence());
        worldGenerator.StartGenerator();

        if (SceneSingletonRequireExisting<Loading>.DoesInstanceExist)
        {
            // Exercise mode hides the splash directly; other modes run the loading animation's
            // reduce coroutine with 0.1.
            if (GameController.CurrentGameMode == GameController.GameMode.Exercise)
            {
                SceneSingletonRequireExisting<Loading>.Instance.HideSplash();
            }
            else
            {
                StartCoroutine(SceneSingletonRequireExisting<Loading>.Instance.LoadingBKanimatorreduce(0.1f));
            }
        }

        SoundManager<GameSoundManager>.instance.PlayBGM(BGMType.IngameRunning);

        if (startAnimation != null)
            startAnimation.state.SetAnimation(0, "start", false);

        if (GameController.CurrentGameMode == GameController.GameMode.Exercise)
        {
            ingameController.StartGame();
            SceneSingletonRequireExisting<IngameTutorialManager>.Instance.StartTutorialRunning();
        }
        else
        {
            // Gives a one-second pause, which lines up with the start animation, before play
            // begins.
            yield return new WaitForSeconds(1.0f);
            ingameController.StartGame();
            ingameController.StartNormalGameFlow();
        }
    }
}
