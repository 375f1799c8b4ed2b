/*
 * Each frame this fades the stage-select background, diamond sprite and GUI images toward target
 * colours: the defaults, or per-stage colours while LevelManager.instance.onStage is above -1. The
 * diamonds never change from their default target.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour {

    public Text stars;

    public Color defaultBackgroundTarget;
    public Color defaultDiamondTarget;
    public Color defaultGUITarget;
    Color backgroundTarget, diamondsTarget, guiTarget;

    public Color[] colouredBackgrounds;
    public Color[] colouredGUI;

    public SpriteRenderer background;
    public SpriteRenderer diamonds;
    public Image[] guiComponents;

	// Use this for initialization
	void Start () {
        PlayerManager.TotalStars();
        background.color = defaultBackgroundTarget;
        diamonds.color = defaultDiamondTarget;
        // The GUI default is taken from the first image, replacing the inspector value.
        if(guiComponents != null && guiComponents.Length > 0)
            defaultGUITarget = guiComponents[0].color;
	}
	
	// Update is called once per frame
	void Update () {
        // Targets reset to defaults every frame, so colours fade back once onStage drops to -1.
        backgroundTarget = defaultBackgroundTarget;
        diamondsTarget = defaultDiamondTarget;
        guiTarget = defaultGUITarget;
        //a background
        if (LevelManager.instance.onStage > -1)
        {
            // onStage must be a valid index here, while an empty colouredGUI keeps the default GUI
            // colour.
            backgroundTarget = colouredBackgrounds[LevelManager.instance.onStage];
            if(colouredGUI.Length > 0)
                guiTarget = colouredGUI[LevelManager.instance.onStage];
        }


        // At 60 fps the factor is about 0.083, closing roughly 8% of the remaining gap each frame.
        background.color = Color.Lerp(background.color, backgroundTarget, Time.deltaTime * 5f);
        diamonds.color = Color.Lerp(diamonds.color, diamondsTarget, Time.deltaTime * 5f);
        for (int i = 0; i < guiComponents.Length; i++)
        {

            guiComponents[i].color = Color.Lerp(guiComponents[i].color, guiTarget, Time.deltaTime * 5f);
        }
    }
}
