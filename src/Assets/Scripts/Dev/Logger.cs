/*
 * Holds debug settings as a ScriptableObject and offers static helpers for filtered console
 * logging and coloured debug squares drawn over level platforms. InitLogger registers one instance
 * in the static debugGo field. Every static helper does nothing, or returns false or white, until
 * that field is set. OnValidate turns the inspector flag masks into lists, and the static checks
 * read those lists. Debug squares are created under platform squares and grouped by category in a
 * dictionary. UpdateStateObjectDebug then shows or hides each group according to the display mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable()]
public class Logger : ScriptableObject
{
    /// <summary>
    /// The instance that InitLogger registers; every static member below tests it for null before
    /// doing any work.
    /// </summary>
    public static Logger debugGo;

    /// <summary>
    /// Flag mask of log severities; OnValidate expands it into listTypeLogAllowed, which
    /// DebugLogGeneration checks before writing.
    /// </summary>
    [EnumFlag("Logger Cat Allow")]
    [Header("Log Debug")]
    public TypeLog currentCatAllow;
    private List<TypeLog> listTypeLogAllowed;

    /// <summary>
    /// Flag mask of generation phases; only phases in its expanded list reach the console in
    /// DebugLogGeneration.
    /// </summary>
    [EnumFlag("Phase Generation Log Allow")]
    public PhaseGeneration currentLogPhaseGeneration;
    private List<PhaseGeneration> listLogPhaseGenerationAllowed;

    /// <summary>
    /// Flag mask of debug categories allowed to be generated; its expanded list answers both
    /// CanDebugLogGenerationGo overloads.
    /// </summary>
    [EnumFlag("Debug Log Go Allow")]
    [Header("GameObject Debug")]
    public DebugLogGo currentDebugLogGoAllow;
    private List<DebugLogGo> listDebugLogGoAllowed;
    public List<ColorSquare> debugColorPlatform;
    public List<ColorSquare> debugColorPlatformRule;

    /// <summary>
    /// Separate mask that decides which categories of already created debug objects stay visible;
    /// UpdateStateObjectDebug applies its expanded list.
    /// </summary>
    [EnumFlag("Debug Log Go Displayed")]
    [Header("IN GAME DEBUG")]
    public DebugLogGo currentUpdateDebugLogGoAllow;
    private List<DebugLogGo> updateListListDebugLogGoAllowed;

    /// <summary>
    /// Debug objects registered through DisplayDebugColorSquare, keyed by category, so a whole
    /// category can be toggled at once and an object can be found again by name.
    /// </summary>
    private Dictionary<DebugLogGo, List<GameObject>> debugCategoryDico;

    public bool debugPlayer;

    /// <summary>
    /// Builds default masks from lists through EnumFlagAttribute.RestoreMaskIndex: ERROR is the
    /// only severity listed, while phases and categories start from empty lists.
    /// </summary>
    public Logger()
    {
        List<TypeLog> listTypeLogDefaultActive = new List<TypeLog>();
        listTypeLogDefaultActive.Add(TypeLog.ERROR);
        this.currentCatAllow = (TypeLog)EnumFlagAttribute.RestoreMaskIndex(typeof(TypeLog), listTypeLogDefaultActive);

        this.currentLogPhaseGeneration = (PhaseGeneration)EnumFlagAttribute.RestoreMaskIndex(typeof(PhaseGeneration), new List<PhaseGeneration>());

        this.currentDebugLogGoAllow = (DebugLogGo)EnumFlagAttribute.RestoreMaskIndex(typeof(TypeLog), new List<TypeLog>());
        this.debugColorPlatform = new List<ColorSquare>();
        this.debugColorPlatformRule = new List<ColorSquare>();

        this.currentUpdateDebugLogGoAllow = (DebugLogGo)EnumFlagAttribute.RestoreMaskIndex(typeof(TypeLog), new List<TypeLog>());
        this.updateListListDebugLogGoAllowed = new List<DebugLogGo>();

        this.debugCategoryDico = new Dictionary<DebugLogGo, List<GameObject>>();
    }

    /// <summary>
    /// Must run before the static helpers do anything: it registers this asset, forgets tracked
    /// debug objects, copies the generation mask into the display mask and rebuilds every allowed
    /// list.
    /// </summary>
    public void InitLogger()
    {
        debugGo = this;

        ClearDebugObjectByCategory();
        // Starts the display mask equal to the generation mask, so each category that is generated
        // is also shown.
        this.currentUpdateDebugLogGoAllow = this.currentDebugLogGoAllow;
        // The allowed lists are built only in OnValidate, and the static checks read them, so it
        // is called here directly.
        OnValidate();

        // Fills the colour table once, with one entry per Sprite_Dico value at ColorSquare's
        // default colour; a non-empty table set in the inspector is kept as it is.
        if (this.debugColorPlatform == null || this.debugColorPlatform.Count == 0)
        {
            this.debugColorPlatform = new List<ColorSquare>();
            foreach (Sprite_Dico currentSD in Enum.GetValues(typeof(Sprite_Dico)))
            {
                ColorSquare colorSquare = new ColorSquare();
                colorSquare.sd = currentSD;
                this.debugColorPlatform.Add(colorSquare);
            }
        }
    }

    private void InitList(ref List<ColorSquareDirection> debugColorPlatformRule)
    {

    }

    #region CallCategory
    public static bool CanDebugGeneration()
    {
        return (debugGo != null);
    }

    /// <summary>
    /// True only when an instance is registered and the category is in the list built at the last
    /// OnValidate; a mask changed later has no effect until OnValidate runs again.
    /// </summary>
    public static bool CanDebugLogGenerationGo(DebugLogGo phaseGo)
    {
        if (debugGo != null)
        {
            return debugGo.listDebugLogGoAllowed.Contains(phaseGo);
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as any one of the given categories is allowed; an empty argument list
    /// returns false.
    /// </summary>
    public static bool CanDebugLogGenerationGo(params DebugLogGo[] phaseGos)
    {
        if (debugGo != null)
        {
            foreach (DebugLogGo currentPhase in phaseGos)
            {
                if (debugGo.listDebugLogGoAllowed.Contains(currentPhase))
                    return true;
            }
        }
        return false;
    }

    public static bool CanDebugPlayer()
    {
        if (debugGo != null)
        {
            return debugGo.debugPlayer;
        }
        return false;
    }

    /// <summary>
    /// Prefixes the phase, then writes only if both the phase and the severity are in their allowed
    /// lists. Example: with only ERROR allowed, a WARNING call returns false and logs nothing. The
    /// return value reports that the filters passed, not which branch wrote.
    /// </summary>
    public static bool DebugLogGeneration(PhaseGeneration phase, string content, TypeLog typeLog = TypeLog.NORMAL, GameObject objectContextual = null)
    {
        if (debugGo != null)
        {
            content = "[Phase - " + phase + "] " + content;
            if (debugGo.listLogPhaseGenerationAllowed.Contains(phase) && debugGo.listTypeLogAllowed.Contains(typeLog))
            {
                switch (typeLog)
                {
                    case TypeLog.NORMAL:
                        UnityEngine.Debug.Log(content, objectContextual);
                        break;
                    case TypeLog.INFO:
                        UnityEngine.Debug.Log("INFO : " + content, objectContextual);
                        break;
                    case TypeLog.WARNING:
                        UnityEngine.Debug.LogWarning(content, objectContextual);
                        break;
                    case TypeLog.ERROR:
                        UnityEngine.Debug.LogError(content, objectContextual);
                        break;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unity calls this after inspector edits; each list is rebuilt from its mask, and then
    /// visibility is reapplied so display changes take effect at once.
    /// </summary>
    public void OnValidate()
    {
        this.listTypeLogAllowed = new List<TypeLog>();
        this.listTypeLogAllowed = EnumFlagAttribute.CreateListFromMask<TypeLog>((int)this.currentCatAllow);

        this.listDebugLogGoAllowed = new List<DebugLogGo>();
        this.listDebugLogGoAllowed = EnumFlagAttribute.CreateListFromMask<DebugLogGo>((int)this.currentDebugLogGoAllow);

        this.listLogPhaseGenerationAllowed = new List<PhaseGeneration>();
        this.listLogPhaseGenerationAllowed = EnumFlagAttribute.CreateListFromMask<PhaseGeneration>((int)this.currentLogPhaseGeneration);

        this.updateListListDebugLogGoAllowed = new List<DebugLogGo>();
        this.updateListListDebugLogGoAllowed = EnumFlagAttribute.CreateListFromMask<DebugLogGo>((int)this.currentUpdateDebugLogGoAllow);
        UpdateStateObjectDebug();
    }

    /// <summary>
    /// Iterates this instance's dictionary and sets each tracked object active exactly when its
    /// category is in the display list.
    /// </summary>
    public void UpdateStateObjectDebug()
    {
        if (debugGo != null)
        {
            foreach (DebugLogGo cat in this.debugCategoryDico.Keys)
            {
                bool isActivated = this.updateListListDebugLogGoAllowed.Contains(cat);
                foreach (GameObject go in this.debugCategoryDico[cat])
                {
                    go.SetActive(isActivated);
                }
            }
        }
    }

    #endregion

    #region Display square debug
    /// <summary>
    /// Resolves the platform square at pos on the floor and delegates; nothing is drawn when the
    /// floor has no square at that key.
    /// </summary>
    public static void DisplayDebugColorSquare(DebugLogGo cat, Floor floor, IntPosition pos, Color colorDebug, float scaleX = 1, float scaleY = 1, string text = "", float scaleText = 1, int indexSortingLayerMask = 0, string sortinglayer = "DebugView", bool forceNewSquare = false)
    {
        if (debugGo != null)
        {
            GameObject squareSettedByFloor = floor.Plaforms.GetSquarePlatform(pos.keyPosition, false);
            if (squareSettedByFloor != null)
            {
                bool changeForceNewSquare = forceNewSquare;
                DisplayDebugColorSquare(cat, floor, squareSettedByFloor, pos, colorDebug, scaleX, scaleY, text, scaleText, indexSortingLayerMask, sortinglayer, null, changeForceNewSquare);
            }
        }
    }

    /// <summary>
    /// The generated name combines category, floor index and position key; a later call with the
    /// same three values finds that object and recolours it instead of adding another.
    /// </summary>
    public static void DisplayDebugColorSquare(DebugLogGo cat, Floor floor, GameObject square, IntPosition pos, Color colorDebug, float scaleX = 1, float scaleY = 1, string text = "", float scaleText = 1, int indexSortingLayerMask = 0, string sortinglayer = "DebugView", UnityEngine.Object view = null, bool forceNewSquare = false)
    {
        if (debugGo != null && square != null)
        {
            string nameDebugGo = "DebugLogGo" + cat + "_" + floor.indexFloor + "_SquareDebug_" + pos.keyPosition;
            GameObject squareSettedDebug = AddDebugGO(cat, square, floor, nameDebugGo, colorDebug, scaleX, scaleY, indexSortingLayerMask, sortinglayer, view, forceNewSquare);

            if (!string.IsNullOrEmpty(text))
            {
                AddDebugText(cat, squareSettedDebug, colorDebug, text, scaleText);
            }

            // Registration happens on every call, including when an existing object was reused, so
            // the same object can appear several times in its category list.
            AddDebugObjectByCategory(cat, squareSettedDebug);
        }
    }

    /// <summary>
    /// Looks for an object with this name in the category unless forceNewSquare is set. A new one
    /// is a holder at the parent's origin with a scaled "SpriteDebug" child. Colour is applied on
    /// every call, so reuse also recolours.
    /// </summary>
    private static GameObject AddDebugGO(DebugLogGo cat, GameObject parentGo, Floor floor, string nameDebugGo, Color colorDebug, float scaleX = 1, float scaleY = 1, int indexSortingLayerMask = 0, string sortinglayer = "DebugView", UnityEngine.Object view = null, bool forceNewSquare = false)
    {
        GameObject squareDebugTropped = null;
        if (!forceNewSquare)
        {
            squareDebugTropped = debugGo.GetDebugGoElementByName(cat, nameDebugGo);
        }
        if (squareDebugTropped == null)
        {
            squareDebugTropped = new GameObject(nameDebugGo);
            squareDebugTropped.transform.SetParent(parentGo.transform);
            squareDebugTropped.transform.localPosition = Vector3.zero;
            squareDebugTropped.transform.localScale = Vector3.one;
            GameObject spriteDebug = new GameObject("SpriteDebug");
            spriteDebug.transform.SetParent(squareDebugTropped.transform);
            spriteDebug.transform.localPosition = Vector3.zero;
            spriteDebug.transform.localScale = new Vector3(scaleX, scaleY, 1);
            switch (cat)
            {
                // The ClosePlatform sprite is offset by half its scale; for example, scale 0.5 by
                // 0.5 moves it by -0.25 on x and +0.25 on y.
                case DebugLogGo.ClosePlatform:
                    Vector3 position2 = squareDebugTropped.transform.localPosition;
                    position2.x -= (scaleX / 2);
                    position2.y += (scaleY / 2);
                    spriteDebug.transform.localPosition = position2;
                    break;
            }
            // With no view given, the sprite takes the default solid-platform view from the
            // current level's wall rule.
            SquareUtil.SetObjectSquare(spriteDebug, (view == null) ? floor.Level.CurrentRuleLevel.GetTypeObject<RulePlatformWall>().GetDefault(RuleObject.PlatformSolid, Direction.None) : view, sortinglayer, indexSortingLayerMask);
        }
        SquareUtil.SetChildSpriteSquareColor(squareDebugTropped, colorDebug);

        return squareDebugTropped;
    }

    /// <summary>
    /// This public variant always creates a new object and neither looks it up nor registers it, so
    /// category toggling and name lookup never see it.
    /// </summary>
    public static GameObject AddDebugGO(GameObject parentGo, Floor floor, string nameDebugGo, Color colorDebug, float scaleX = 1, float scaleY = 1, int indexSortingLayerMask = 0, string sortinglayer = "DebugView", UnityEngine.Object view = null)
    {
        GameObject squareDebugTropped = new GameObject(nameDebugGo);
        squareDebugTropped.transform.SetParent(parentGo.transform);
        squareDebugTropped.transform.localPosition = Vector3.zero;
        squareDebugTropped.transform.localScale = Vector3.one;
        GameObject spriteDebug = new GameObject("SpriteDebug");
        spriteDebug.transform.SetParent(squareDebugTropped.transform);
        spriteDebug.transform.localPosition = Vector3.zero;
        spriteDebug.transform.localScale = new Vector3(scaleX, scaleY, 1);
        SquareUtil.SetObjectSquare(spriteDebug, (view == null) ? floor.Level.CurrentRuleLevel.GetTypeObject<RulePlatformWall>().GetDefault(RuleObject.PlatformSolid, Direction.None) : view, sortinglayer, indexSortingLayerMask);
        SquareUtil.SetChildSpriteSquareColor(squareDebugTropped, colorDebug);

        return squareDebugTropped;
    }

    /// <summary>
    /// Reuses the first TextMesh under the square, so scale, alignment and sorting are set only
    /// when the text is first created; later calls change just its colour and text.
    /// </summary>
    private static void AddDebugText(DebugLogGo cat, GameObject squareSetted, Color colorDebug, string text = "", float scaleText = 1)
    {
        TextMesh textMesh = squareSetted.GetComponentInChildren<TextMesh>();
        if (textMesh == null)
        {
            GameObject textDebug = new GameObject("TextDebug");
            textDebug.transform.SetParent(squareSetted.transform);
            textDebug.transform.localPosition = Vector3.zero;
            textDebug.transform.localScale = Vector3.one * scaleText;
            textMesh = textDebug.AddComponent<TextMesh>();

            switch (cat)
            {
                case DebugLogGo.ClosePlatform:
                    textMesh.alignment = TextAlignment.Right;
                    textMesh.anchor = TextAnchor.LowerRight;
                    break;
                default:
                    textMesh.alignment = TextAlignment.Center;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    break;
            }
            // Copies the sorting layer of the square's sprite and uses one order higher, so the
            // text draws above the coloured square.
            SpriteRenderer currentSpriteRendererOfDebug = squareSetted.GetComponentInChildren<SpriteRenderer>();
            textMesh.GetComponent<Renderer>().sortingLayerName = currentSpriteRendererOfDebug.sortingLayerName;
            textMesh.GetComponent<Renderer>().sortingOrder = (currentSpriteRendererOfDebug.sortingOrder + 1);
        }
        // Uses black text, switching to white only when the square itself is exactly black.
        textMesh.color = (colorDebug == Color.black) ? Color.white : Color.black;
        textMesh.text = text;
    }

    public static void DisplayDebugLogFloor(DebugLogGo cat, Floor floor, Color colorDebug, float scale, string text = "", float scaleText = 1, int indexSortingLayerMask = 0)
    {
    }
    #endregion

    #region Object management for categorization
    /// <summary>
    /// Linear search by object name that returns the first match; an unknown category yields null.
    /// </summary>
    public GameObject GetDebugGoElementByName(DebugLogGo cat, string nameDebugGo)
    {
        if (debugGo != null && debugGo.debugCategoryDico.ContainsKey(cat))
        {
            return debugGo.debugCategoryDico[cat].Find(go => go.name == nameDebugGo);
        }
        return null;
    }

    /// <summary>
    /// Creates the category list on first use, then appends without checking for duplicates.
    /// </summary>
    public static void AddDebugObjectByCategory(DebugLogGo cat, GameObject addedGo)
    {
        if (debugGo != null)
        {
            if (!debugGo.debugCategoryDico.ContainsKey(cat))
            {
                debugGo.debugCategoryDico.Add(cat, new List<GameObject>());
            }
            debugGo.debugCategoryDico[cat].Add(addedGo);
        }
    }

    /// <summary>
    /// Returns the colour of the first table entry for sd, or white when no instance is registered.
    /// </summary>
    public static Color GetCurrentColor(Sprite_Dico sd)
    {
        if (debugGo != null)
        {
            return debugGo.debugColorPlatform.Find(cs => cs.sd == sd).color;
        }
        return Color.white;
    }

    public static void ClearLogger()
    {
        if (debugGo != null)
        {
            ClearDebugObjectByCategory();
        }
    }

    /// <summary>
    /// Replaces the dictionary rather than destroying anything, so objects created earlier stay in
    /// the scene with their current active state. They are no longer toggled, and name lookups will
    /// create new ones.
    /// </summary>
    private static void ClearDebugObjectByCategory()
    {
        if (debugGo != null)
        {
            debugGo.debugCategoryDico = new Dictionary<DebugLogGo, List<GameObject>>();
        }
    }
    #endregion

    public void Update()
    {
        // Pressing Y runs the super-block debug command over the whole grid of the Level component
        // on the object tagged "Level", if one exists.
        if (Input.GetKeyDown(KeyCode.Y))
        {
            GameObject levelStart = GameObject.FindGameObjectWithTag("Level");
            if (levelStart != null)
            {
                Level level = levelStart.GetComponent<Level>();
                if (level != null)
                {
                    level.ParseAllGrid(Floor.CmdFloor.Debug_UpdateSuperBlocks);
                }
            }
        }
    }
}
