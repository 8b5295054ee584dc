/*
 * Scene-wide singleton that loads the selected stage prefab from Resources and instantiates it
 * under itself. It then forwards game start, round end, line position and per-frame updates to
 * that stage. The stage index and gimmick flag come from GameManager.TransferData, defaulting to 0
 * and false. Static helpers build localization keys from the enum name.
 */
using UnityEngine;

public class PF_EnvironmentManager : MonoBehaviour
{
    public static PF_EnvironmentManager instance;

    public string[] environmentPaths;

    private PF_Environment currentEnvironment;

    public PF_Environment CurrentEnvironment { get { return currentEnvironment; } }

    void Awake()
    {
        instance = this;
    }

    void LateUpdate()
    {
        // currentEnvironment is assigned only in SetupEnvironment, which needs to run before
        // LateUpdate first fires.
        currentEnvironment.UpdateEnvironment();
    }

    public static string GetEnvironmentDisplayName(PF_Environment.EnvironmentType env)
    {
        // Each key is the prefix plus the enum name, e.g. FOREST gives "STAGE_NAME_FOREST".
        return I2.Loc.LocalizationManager.GetTranslation("STAGE_NAME_" + env.ToString());
    }

    public static string GetEnvironmentDescription(PF_Environment.EnvironmentType env)
    {
        return I2.Loc.LocalizationManager.GetTranslation("STAGE_DESCRIPTION_" + env.ToString());
    }

    public static string GetEnvironmentGimmickTitle(PF_Environment.EnvironmentType env)
    {
        return I2.Loc.LocalizationManager.GetTranslation("STAGE_GIMMICK_NAME_" + env.ToString());
    }

    public static string GetEnvironmentGimmickDescription(PF_Environment.EnvironmentType env)
    {
        return I2.Loc.LocalizationManager.GetTranslation("STAGE_GIMMICK_DESCRIPTION_" + env.ToString());
    }

    public static string GetEnvironmentPrefabName(PF_Environment.EnvironmentType env)
    {
        switch(env)
        {
            case PF_Environment.EnvironmentType.TRAINING:
                return "TrainingRoomEnvironment";
            case PF_Environment.EnvironmentType.FOREST:
                return "Forest_Environment";
        }

        // Only TRAINING and FOREST have names here; any other type returns this fallback string,
        // which GetEnvironmentPrefab then passes to Resources.Load.
        return "Parts Unknown";
    }

    public void SetupEnvironment()
    {
        SetupEnvironment(GetSelectedStageID(), UseGimmick());
    }

    public void SetupEnvironment(PF_Environment.EnvironmentType e, bool gimmick = false)
    {
        SetupEnvironment((int)e, gimmick);
    }

    public void SetupEnvironment(int i, bool gimmick = false)
    {

        // The int indexes environmentPaths, so the array order has to match the EnvironmentType
        // values for the enum overload to load the right stage.
        GameObject prefab = Resources.Load("Environments/" + environmentPaths[i]) as GameObject;

        currentEnvironment = Instantiate(prefab, gameObject.transform).GetComponent<PF_Environment>();
        // The gimmick flag is set before the new instance's Start runs, which is where the
        // subclasses read it.
        currentEnvironment.GimmickEnabled = gimmick;

        // Setting the line to the middle column without a transition gives a split of 0.5
        // immediately.
        currentEnvironment.SetLinePosition(PF_GameplayManager.Playfield.Width/2);

        currentEnvironment.SetupEnvironment();

    }

    public void StartGame()
    {
        currentEnvironment.StartGame();
    }

    public void RoundEnd()
    {
        currentEnvironment.RoundEnd();
    }

    public void CleanupEnvironment()
    {
        Destroy(currentEnvironment.gameObject);
    }

    public int GetSelectedStageID()
    {
        if (GameManager.TransferData.ContainsKey("SelectedStage"))
        {
            // The casts expect the stored values to be an int and a bool.
            return (int)GameManager.TransferData["SelectedStage"];
        }

        return 0;
    }

    public bool UseGimmick()
    {
        if (GameManager.TransferData.ContainsKey("Gimmick"))
        {
            return (bool)GameManager.TransferData["Gimmick"];
        }

        return false;
    }

    public GameObject GetEnvironmentPrefab()
    {
        string ename = GetEnvironmentPrefabName((PF_Environment.EnvironmentType)GetSelectedStageID());

        return Resources.Load("Environments/" + ename) as GameObject;
    }

    public void SetLinePosition(int linePos, bool transition = false)
    {
        currentEnvironment.SetLinePosition(linePos, transition);
    }
}
