/*
 * Runs a card-pattern puzzle: columns of cards spin behind a window four or six wide and stop on a
 * layout parsed from a question-set string. The player then drags one of three answer cards onto
 * the question-mark column. After setup on its first call, Update sends clicks to CheckMouse and
 * Escape to InterfaceReactions, while Messenger delivers drops to CheckPosition and the
 * scene-arrival signal to StartRotation. Each round runs InitializeGame, StartMovingCards,
 * MoveCards, FinalSlide, ShowReplacementCards and then PositionCheck, whose correct answer calls
 * ResetGame. Shared fields such as ObjSet, Letters, BadCards and the fixed and jumping counters
 * carry state between these steps.
 */
using EngineObjects;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonReactions_Logic : ButtonReactions {

    /// <summary>
    /// Per-card record used for the work cards in ObjSet, the answer cards in BadCards and
    /// CardsSetForInversionCheck, and the cached correct card in ReplacementCards. bInverted
    /// mirrors a negative x scale, and CardImage holds the figure object that is moved or compared
    /// later.
    /// </summary>
    private class CardObject
    {
        public bool bItIsGoodCard;
        public bool bInverted;
        public GameObject aCard;
        public string CardNum = string.Empty;
        public GameObject ReferenceObject;
        public GameObject CardImage;
    }

    /// <summary>
    /// Describes one spinning column: the work card it was cloned from, the column root that
    /// MoveCards and FinalSlide move, and the position its top card must stop at.
    /// </summary>
    private class CardInfo
    {
        public GameObject OrigCard;
        public GameObject CardsSet;
        public Vector3 CardPosition;
    }
    
    /// <summary>
    /// Window widths. Width 4 uses column indices 1 to 4 and question sets with two cards per row;
    /// width 6 uses indices 0 to 5 and three cards per row.
    /// </summary>
    private const int MinNumOfCardsInWindow = 4;
    private const int MaxNumOfCardsInWindow = 6;
    /// <summary>
    /// Z depth at which SetFigures parks the answer cards while the columns spin, until
    /// ShowReplacementCards sets their z back to 0.
    /// </summary>
    private const float ReplCardsHidingZ = 800.0f;
    public float CardsSpeed = 3000.0f;
    /// <summary>
    /// Turn count at which MoveCards stops every column. StartMovingCards declares a local of the
    /// same name that only affects the speed.
    /// </summary>
    public int NumOfTurns = 15;
    /// <summary>
    /// Extra rotation time per column index, so columns with higher indices take longer to finish
    /// their turns; see StartMovingCards.
    /// </summary>
    public float TimeShiftBetweenWheels = 0.3f;
    public float SlidingInterval = 0.3f;
    /// <summary>
    /// Vertical gap between stacked cards in a column; it is added to the card height for each wrap
    /// and for the initial stacking.
    /// </summary>
    public float CardsDist = 10.0f;
    public float SpeedCoef = 1.5f;
    public float JumpAmplitude = 30.0f;
    public float JumpInterval = 0.3f;
    /// <summary>
    /// Largest XY distance from FinalPos at which a dropped card still counts as placed, provided
    /// it is the correct card.
    /// </summary>
    public float MinDistToFinalPos = 120.0f;
    /// <summary>
    /// Index of the last chosen question set, so InitializeGame can avoid showing the same set
    /// twice running; -1 means none has been chosen yet.
    /// </summary>
    private int PrevSetNum = -1;

    /// <summary>
    /// Grammar as parsed by SetGame: a comma splits two rows, spaces split cards, the letters a, b
    /// and c pick Fig_1 to Fig_3, and a minus mirrors that card. GetPosOfQuestionMark strips every
    /// plus sign before the string is split. This array has three cards per row and serves the
    /// six-wide window.
    /// </summary>
    private string[] QuestionSets_6 = new string[] { "a a a, b b b+",
                                                     "a a a+, b b b",
                                                     "a b c+, a b c",
                                                     "a a a, -a -a -a+",
                                                     "a a a+, -a -a -a",
                                                     "a b -b, a b -b+",
                                                     "a b+ -b, a b -b",
                                                     "a a b, b a a+",
                                                     "a a b+, b a a",
                                                     "a b c, c b a+",
                                                     "a b c, c+ b a"};
    /// <summary>
    /// Two cards per row; used for the four-wide window.
    /// </summary>
    private string[] QuestionSets_4 = new string[] { "a a, a a+",
                                                     "a a+, a a",
                                                     "a b, a b+",
                                                     "a b, a+ b",
                                                     "a a, b b+",
                                                     "a a, b+ b",
                                                     "a -a, a -a+",
                                                     "a -a+, a -a",
                                                     "a b, b a+",
                                                     "a b+, b a" };

    /// <summary>
    /// PERSY child names that SelectImage refuses as pattern figures. GetCardImage does not consult
    /// this list.
    /// </summary>
    private string[] BadObjectsArray = new string[] { "HOMYAK", 
                                                      "PINAPPLE", 
                                                      "HURMA", 
                                                      "KVADRAT", 
                                                      "ZVEZDA", 
                                                      "JELLY", 
                                                      "KRAB", 
                                                      "ELKA" };

    /// <summary>
    /// Absolute x of the right window panel, negated for the left panel, when six or four columns
    /// are shown.
    /// </summary>
    private float shift_6 = 1185.0f;
    private float shift_4 = 900.0f;
    /// <summary>
    /// Y of each column's middle card on the first round; later rounds start at Cards_y_Continue,
    /// higher up.
    /// </summary>
    private float Cards_y_Start = 213.25f;
    private float Cards_y_Continue = 985.0f;
    private float MovingCards_Block_zFar;
    /// <summary>
    /// Z that the column block moves to while the answer cards are shown; Jump resets it to 0
    /// afterwards.
    /// </summary>
    private float MovingCards_Block_zForward = -900.0f;
    /// <summary>
    /// Lift applied to an answer card's return position while it is dragged; it is removed when the
    /// card drops back into its slot.
    /// </summary>
    private float yShift = 40.0f;
    private bool bSceneStarted;
    /// <summary>
    /// Copied from NumOfQuestionMarks. SetReplacementCards only builds answer cards when this is 0.
    /// </summary>
    private int SelectedNumOfCards = 0;
    private int MaxNumOfCards = 6;
    private string SelectedGameType;

    private GameObject ObjToCheck;
    private GameObject EmptyCard;
    private GameObject Basic_Figures;
    private GameObject Replace_Cards;
    private CardObject[] ObjSet;
    private string[] Letters;
    private List<int> SET_6;
    private List<int> SET_4;
    private List<string> UnusedElements;
    private Dictionary<string, CardObject> ReplacementCards;
    private GameObject MainSceneObject;
    private GameObject PERSY;
    private GameObject Wrk_Cards;
    private GameObject MovingCards_Block;
    private GameObject CardsHolder;
    private GameObject QuestionMark;
    private GameObject CorrectCard;
    private GameObject EmptyCards;
    private GameObject complite_form6;
    private GameObject complite_form4;
    private GameObject AdditionalCards;
    private GameObject middle_hole_bg;
    /// <summary>
    /// Number of columns that have finished sliding this round; once it reaches NumOfCardsInWindow,
    /// the answer cards appear.
    /// </summary>
    private int FixedCardsCntr;
    private List<string> BadObjectsList;
    private GameObject[] MovingCardsArray;
    private CardInfo[] FinalCardsSet;
    /// <summary>
    /// Wrap count per column, reset at the start of MoveCards.
    /// </summary>
    private int[] TurnsCntrs;
    private float Cards_BaseZ;
    private SoundObject.SoundInfo RotateSoundInfo;
    private Vector2 CardSize;
    private Vector2 BorderSize;
    private int NumOfCardsInWindow;
    /// <summary>
    /// World y below which a column's lowest card is recycled to the top. From the second round on,
    /// it is lowered by CardsShift_yWork.
    /// </summary>
    private float yThreshold;
    private float Orig_yThreshold;
    private bool _unlockEsc = false;
    private bool bAllowCardsDragging;
    /// <summary>
    /// Drop target over the question-mark column. SetFinalImage sets it and PositionCheck reads it.
    /// </summary>
    private Vector3 FinalPos;
    private bool bListenerAdded;
    private int CardsNum_shift = 0;
    private bool bCorrectCardInverted;
    private bool bStopGlowing;
    /// <summary>
    /// Number of answer cards that have finished their landing bounce; dragging is enabled at
    /// three.
    /// </summary>
    private int JumpingCardsCntr;
    private float MovingCardsZ;
    /// <summary>
    /// Set when the window widens to six, so that SetFigures adds filler cards in columns 0 and 5.
    /// </summary>
    private bool bCreateWhiteCards = false;
    /// <summary>
    /// World positions of the Wrk_Cards and Replace_Cards children (MovingCards and ThreeCards),
    /// captured once in CollectOriginalCardsPositions.
    /// </summary>
    private Vector3[] MovingCards;
    private Vector3[] ThreeCards;
    private GameObject LeftWindow;
    private GameObject RightWindow;
    private string QuestionMark_ParentNum;
    private int CardNum_Start;
    private int CardNum_End;
    private int FallingCardsCntr;
    /// <summary>
    /// Name of the answer card whose drop is accepted, for example replace_2.
    /// </summary>
    private string CorrectCardName;
    private List<GameObject> _baloons;
    private List<GameObject> _balls;
    private List<GameObject> _confetti;
    private bool _isDestroyParticles = false;
    /// <summary>
    /// Starts at 0; AsyncInitGame copies it into NumOfQuestionMarks.
    /// </summary>
    private int OneQuestionMark;
    private int NumOfQuestionMarks;
    private float CardsShift_yWork;
    private float CardsShift_final;
    /// <summary>
    /// Cycles through 1, 2 and 0 on each correct answer; 0 triggers the full celebration.
    /// </summary>
    private int GreetingsCntr;
    private int MaxGreetings = 3;
    /// <summary>
    /// BadCards holds the two distractors in slots 0 and 1. CardsSetForInversionCheck holds all
    /// three answer cards in replace_1 to replace_3 order.
    /// </summary>
    private CardObject[] BadCards;
    private CardObject[] CardsSetForInversionCheck;
    /// <summary>
    /// Count of consecutive rounds that kept the same window width; ResetGame forces a change when
    /// it reaches 2.
    /// </summary>
    private int NumOfRepetitions;
    private int PrevNumOfCardsInWindow;
    private GameObject CardWithQuestionMark;

    /// <summary>
    /// Escape is ignored until this coroutine sets _unlockEsc, 2.5 s after setup starts.
    /// </summary>
    private IEnumerator UnlockUI()
    {
        yield return new WaitForSeconds(2.5f);

        _unlockEsc = true;
    }

	/// <summary>
	/// Setup runs on the first frame, guarded by bListenerAdded so the listeners are added only
	/// once. After that, a press starts a drag only while bAllowCardsDragging is true. Escape is
	/// honoured only after UnlockUI has run, with no locked groups, no UI view open and dragging
	/// allowed, so it cannot cut into spinning or a drop animation.
	/// </summary>
	private void Update ()
    {
        if (!bListenerAdded)
        {
            Camera.main.backgroundColor = Color.white;
            bListenerAdded = true;
            bAllowCardsDragging = false;
            // Single clicks stay off while this scene runs; OnDestroy turns them back on.
            ButtonObj.bAllowSingleClick = false;

            Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
            Messenger.AddListener("GoToPreviousLevel", InterfaceReactions);
            Messenger.AddListener("SceneMovementFinished", StartRotation);
            Messenger.AddListener("Rate_App_Close", InterfaceReactions);

            // The three coroutines run independently: particles are created after 4.5 s, the board
            // is built over the next frames, and Escape unlocks after 2.5 s.
            StartCoroutine(AsyncCreateParticles());
            StartCoroutine(AsyncInitGame());
            StartCoroutine(UnlockUI());
        } 
        else
        {
            if ((InputMT.GetMouseButtonDown(0) == true) && (bAllowCardsDragging == true))
                CheckMouse();
            else
            {
                if (_unlockEsc == true && Input.GetKeyDown(KeyCode.Escape))
                {
                    if (ButtonsGroup.bAllLocked || AppState.instance.IsShowUIView || bAllowCardsDragging == false)
                        return;

                    // Clears input state so that the same Escape press is not read again
                    // elsewhere.
                    Input.ResetInputAxes();

                    ButtonReactions_Menu_Start.isEscPressed = true;

                    InterfaceReactions();
                }
            }
        }
	}

    /// <summary>
    /// Refills the no-repeat pools with every index of the matching question-set array; 0 refills
    /// both. For example, SetIntLists(4) adds 0 to 9 to SET_4. It appends, so it is only called at
    /// setup or once a pool is empty.
    /// </summary>
    private void SetIntLists(int SetType = 0)
    {
        if ((SetType == 0) || (SetType == 6))
        {
            for (int i = 0; i < QuestionSets_6.Length; i++)
                SET_6.Add(i);
        }

        if ((SetType == 0) || (SetType == 4))
        {
            for (int i = 0; i < QuestionSets_4.Length; i++)
                SET_4.Add(i);
        }
    }

    /// <summary>
    /// Each removal is guarded by a ContainsKey check on the event table, so teardown does not run
    /// into an event that has no entry.
    /// </summary>
    private void OnDestroy()
    {
        ButtonObj.bAllowSingleClick = true;

		if(Messenger.eventTable.ContainsKey("DraggedObjReleased") == true)
			Messenger.RemoveListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
		if(Messenger.eventTable.ContainsKey("GoToPreviousLevel") == true)
			Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
		if(Messenger.eventTable.ContainsKey("SceneMovementFinished") == true)
			Messenger.RemoveListener("SceneMovementFinished", StartRotation);
		if(Messenger.eventTable.ContainsKey("Rate_App_Close") == true)
			Messenger.RemoveListener("Rate_App_Close", InterfaceReactions);
	}

    /// <summary>
    /// Hides the template objects that are only cloned from or shown later: the figure pool, empty
    /// and filler cards, completion frames, question mark and base figures.
    /// </summary>
    private void HideObjects()
    {
        PERSY.SetActive(false);
        EmptyCards.SetActive(false);
        AdditionalCards.SetActive(false);
        complite_form6.SetActive(false);
        complite_form4.SetActive(false);
        QuestionMark.SetActive(false);
        Basic_Figures.SetActive(false);
    }

    /// <summary>
    /// Builds one round for a window of 4 or 6 columns, with the column cards starting at y_Start.
    /// Any width other than 4 is treated as 6.
    /// </summary>
    private void InitializeGame(int _SelectedNumOfCards, int _NumOfCardsInWindow, float y_Start)
    {
        string SelectedSet = string.Empty;
        int NumOfSet;
        string[] SelectedArray = null;
        List<int> SelectedList;

        NumOfCardsInWindow = _NumOfCardsInWindow;
        int IdNumber = 0;
        string GameType = string.Empty;
        if (NumOfCardsInWindow == MinNumOfCardsInWindow)
        {
            SelectedArray = QuestionSets_4;
            SelectedList = SET_4;
            IdNumber = MinNumOfCardsInWindow;
            GameType = "SET_4";
            // The four-wide board uses column indices 1 to 4, so question positions are offset by
            // CardsNum_shift 1. The six-wide board uses 0 to 5 with no offset.
            CardNum_Start = 1;
            CardNum_End = CardNum_Start + IdNumber - 1; // 4
            CardsNum_shift = 1;
        }
        else
        {
            SelectedArray = QuestionSets_6;
            GameType = "SET_6";
            SelectedList = SET_6;
            IdNumber = MaxNumOfCardsInWindow;
            CardNum_Start = 0;
            CardNum_End = CardNum_Start + IdNumber - 1;
            CardsNum_shift = 0;
        }

        int TotalNumOfSets = SelectedList.Count;

        // Draws from the pool of unused set indices and removes the pick, so every set appears
        // once before any repeats; an emptied pool is refilled at once.
        int Idx = Random.Range(0, SelectedList.Count);
        Idx %= SelectedList.Count;
        NumOfSet = SelectedList[Idx];
        SelectedList.RemoveAt(Idx);

        if (SelectedList.Count == 0)
            SetIntLists(IdNumber);

        // If the pick equals last round's set, it rerolls from the whole array. Range(0, Length +
        // 1) % Length maps the extra value back to 0, so with 11 sets, index 0 is twice as likely
        // as the others on a reroll.
        while (PrevSetNum == NumOfSet)
        {
            NumOfSet = Random.Range(0, SelectedArray.Length + 1);
            NumOfSet %= SelectedArray.Length;
        }

        PrevSetNum = NumOfSet;
        SelectedSet = SelectedArray[NumOfSet];

        AlphaObj.SetAlpha(QuestionMark, 1.0f);
        SelectedNumOfCards = _SelectedNumOfCards;
        
        SelectedGameType = SelectedSet;
        bAllowCardsDragging = false;
        // The order matters: SetBasicFigures fills Fig_1 to Fig_3, SetFigures builds the spinning
        // columns, and SetGame places the pattern images and answer cards. On the first round
        // bSceneStarted is false, so spinning waits for StartRotation.
        SetBasicFigures();
        SetFigures(y_Start);
        SetGame();
        if (bSceneStarted == true)
            StartCoroutine(StartMovingCards());
    }

    /// <summary>
    /// Called through SceneMovementFinished once the scene has arrived. It unlocks all groups,
    /// locks the Common group again, and starts the first spin after a short delay.
    /// </summary>
    private void StartRotation()
    {
        ButtonsGroup.UnlockAllGroups();
        ButtonsGroup.LockAll(ButtonGroupType.Common);
        StartCoroutine(DelayedRotation());
    }

    private IEnumerator DelayedRotation()
    {
        yield return new WaitForSeconds(0.35f);
        // Frees unused assets between the two waits, before the cards start moving.
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.15f);

        // From now on, InitializeGame starts each round's spin itself.
        bSceneStarted = true;
        StartCoroutine(StartMovingCards());
    }

    /// <summary>
    /// Captures home positions in child order. The i-th Replace_Cards child maps to ThreeCards[i],
    /// used by CheckMouse and ShowReplacementCards, and the i-th Wrk_Cards child maps to
    /// MovingCards[i], used by SetFinalImage. The arrays hold exactly three and six entries, so
    /// those parents must not have more children.
    /// </summary>
    private void CollectOriginalCardsPositions()
    {
        JumpingCardsCntr = 0;

        FixedCardsCntr = 0;

        ThreeCards = new Vector3[3];
        int cntr = 0;
        foreach (Transform child in Replace_Cards.transform)
        {
            ThreeCards[cntr] = child.position;
            cntr++;
        }

        int wCntr = 0;
        MovingCards = new Vector3[6];
        foreach (Transform child in Wrk_Cards.transform)
        {
            MovingCards[wCntr] = child.position;
            wCntr++;
        }
    }

    /// <summary>
    /// One-time setup across several frames: finds the scene parts, builds the pools and
    /// thresholds, and then starts the first round, four wide.
    /// </summary>
    private IEnumerator AsyncInitGame()
    {
        NumOfQuestionMarks = OneQuestionMark;

        ButtonsGroup.LockAllGroups();

        BadObjectsList = new List<string>();
        for (int i = 0; i < BadObjectsArray.Length; i++)
                BadObjectsList.Add(BadObjectsArray[i]);

        // Card and border sizes used by SetImageScale and by the wrap spacing: one wrap moves a
        // card BorderSize.y + CardsDist = 377 + 10 = 387 units.
        CardSize = new Vector2(313.0f, 361.0f);
        BorderSize = new Vector2(331.0f, 377.0f);
 
        MainSceneObject = GameObject.Find("MainSceneObject");

        PERSY = EngineUtils.GetChild(MainSceneObject.transform, "PERSY");
        Basic_Figures = EngineUtils.GetChild(MainSceneObject.transform, "Basic_Figures");
        Wrk_Cards = EngineUtils.GetChild(MainSceneObject.transform, "Wrk_Cards");
        Replace_Cards = EngineUtils.GetChild(MainSceneObject.transform, "Replace_Cards");
        MovingCards_Block = EngineUtils.GetChild(MainSceneObject.transform, "MovingCards_Block");
        CardsHolder = EngineUtils.GetChild(MovingCards_Block.transform, "CardsHolder");
        EmptyCards = EngineUtils.GetChild(MovingCards_Block.transform, "EmptyCards");
        AdditionalCards = EngineUtils.GetChild(MovingCards_Block.transform, "AdditionalCards");
        complite_form6 = EngineUtils.GetChild(MovingCards_Block.transform, "complite_form6");
        complite_form4 = EngineUtils.GetChild(MovingCards_Block.transform, "complite_form4");
        QuestionMark = EngineUtils.GetChild(MainSceneObject.transform, "QuestionMark");
        GameObject A_Complite6 = EngineUtils.GetChild(MovingCards_Block.transform, "complite6");
        LeftWindow = EngineUtils.GetChild(MovingCards_Block.transform, "left");
        RightWindow = EngineUtils.GetChild(MovingCards_Block.transform, "right");
        middle_hole_bg = EngineUtils.GetChild(MovingCards_Block.transform, "middle_hole_bg");

        yield return null;

        // move persy out of view
        Vector3 pos = PERSY.transform.position;
        // PERSY is only a pool of figure templates to clone from, so it is moved far to the left.
        pos.x -= 2300.0f;
        PERSY.transform.position = pos;

        SET_4 = new List<int>();
        SET_6 = new List<int>();
        SetIntLists();

        // Column cards sit 10 units in z from the middle background.
        Cards_BaseZ = middle_hole_bg.transform.position.z - 10.0f;

        foreach (Transform child in QuestionMark.transform)
        {
            // Places each question-mark part at z -10 relative to whatever card it gets parented
            // to.
            child.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
        }
        
        Wrk_Cards.SetActive(false);
        // Recycling line for the spin: one bordered card height below the bottom of the complite6
        // bounds.
        Orig_yThreshold = A_Complite6.GetComponent<Renderer>().bounds.min.y - BorderSize.y;
        yThreshold = Orig_yThreshold;

        ReplacementCards = new Dictionary<string, CardObject>();
        MovingCardsArray = new GameObject[6];
        FinalCardsSet = new CardInfo[6];
        TurnsCntrs = new int[6];

        CardsShift_yWork = 213.0f;
        CollectOriginalCardsPositions();
        // Cleared here so the first round stops at the work-card heights; ResetGame sets it to
        // CardsShift_yWork (213) for later rounds.
        CardsShift_final = 0.0f;

        HideObjects();

        bSceneStarted = false;

        // The first round is four wide, so the empty side cards are shown and the window panels
        // start at shift_4.
        AlphaObj.SetAlpha(EmptyCards, 1.0f);
        EmptyCards.SetActive(true);

        pos = LeftWindow.transform.position;

        pos.x = -shift_4;
        LeftWindow.transform.position = pos;
        pos.x = shift_4;
        RightWindow.transform.position = pos;

        yield return null;

        // First round: four columns, starting at Cards_y_Start.
        InitializeGame(NumOfQuestionMarks, 4, Cards_y_Start);
        GameObject G_Top_Glass = GameObject.Find("top_glass");
        if(G_Top_Glass!=null)
        {
            G_Top_Glass.transform.localPosition = G_Top_Glass.transform.localPosition + new Vector3(0.0f, 0.0f, 100.0f);
        }
    }

    /// <summary>
    /// Parses SelectedGameType into the work cards and records each card's letter. For a four-wide
    /// set such as a b, b a, row one fills ObjSet[1] and [2] from wrk_2 and wrk_3, and row two
    /// fills ObjSet[3] and [4] from wrk_4 and wrk_5. On the six-wide board, ObjSet[0] to [5] come
    /// from wrk_1 to wrk_6.
    /// </summary>
    private void SetGame()
    {
        // Picks the question column and strips the plus signs from the set string before it is
        // split below.
        PosOfQuestionMark = GetPosOfQuestionMark(ref SelectedGameType);

        string[] CardsLevels = SelectedGameType.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        string[] aSet = CardsLevels[0].Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        GameObject Cards = EngineUtils.GetChild(MainSceneObject.transform, "Cards");

        // Replace_Cards is reassigned here to the child under Cards, which the later answer-card
        // code uses.
        EmptyCard = EngineUtils.GetChild(Cards.transform, "EmptyCard");
        Replace_Cards = EngineUtils.GetChild(Cards.transform, "Replace_Cards");

        // Starts with all three letters; SetCard removes each letter the set uses.
        UnusedElements = new List<string>();
        UnusedElements.Add("a");
        UnusedElements.Add("b");
        UnusedElements.Add("c");

        GameObject CurrentFigure = null;
        
        int wNum = 0;
        ObjSet = new CardObject[6];
        Letters = new string[6];
        
        int cntr = CardNum_Start;
        for (int currIndex = 0; currIndex < aSet.Length; currIndex++)
        {
            string currItem = aSet[currIndex];
            // Card numbers are 1-based names: index 0 with CardNum_Start 1 gives wrk_2 on a
            // four-wide board.
            string currCardNum = (currIndex + CardNum_Start + 1 + wNum).ToString();
            GameObject aCard = EngineUtils.GetChild(Wrk_Cards.transform, "wrk_" + currCardNum);

            ObjSet[cntr] = new CardObject();
            ObjSet[cntr].aCard = aCard;
            ObjSet[cntr].CardNum = currCardNum;

            // Each SetCard call checks one letter. A token such as -b matches only b, so
            // CurrentFigure becomes Fig_2 and Letters[cntr] becomes b. A token with none of a, b
            // or c keeps the previous card's figure.
            SetCard(currItem, "a", ref CurrentFigure, cntr, ref Letters, 1);
            SetCard(currItem, "b", ref CurrentFigure, cntr, ref Letters, 2);
            SetCard(currItem, "c", ref CurrentFigure, cntr, ref Letters, 3);
            
            // The figure's name suffix selects its image holder: Fig_2 gives img_f2, whose clone
            // goes into the work card's img_ holder.
            string[] wss = CurrentFigure.name.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string colorType = wss[wss.Length - 1];

            GameObject Img = GameObject.Instantiate<GameObject>(EngineUtils.GetChild(CurrentFigure.transform, "img_f" + colorType));
            Img.transform.parent = EngineUtils.GetChild(aCard.transform, "img_" + currCardNum).transform;
            Img.transform.localPosition = new Vector3(0.0f, 0.0f, Img.transform.localPosition.z);

            aCard.transform.localScale = Vector3.one;
            // Scale is reset to one first, so that fitting and any mirroring start from a plain
            // card.
            SetImageScale(Img.transform.GetChild(0).gameObject);

            // A minus flips the whole card horizontally and remembers the image, so
            // CheckCardsForInversion can compare it with the answer.
            if (currItem.Contains("-"))
            {
                Vector3 a3 = aCard.transform.localScale;
                a3.x = -1.0f;
                aCard.transform.localScale = a3;
                ObjSet[cntr].bInverted = true;

                ObjSet[cntr].CardImage = Img.transform.GetChild(0).gameObject;
            }

            ++cntr;
            aCard.SetActive(true);
        }

        aSet = CardsLevels[1].Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        // Second-row numbering continues after half the window: wNum 2 makes the four-wide second
        // row wrk_4 and wrk_5, and wNum 3 makes the six-wide one wrk_4 to wrk_6.
        wNum = NumOfCardsInWindow / 2;

        for (int currI = 0; currI < aSet.Length; currI++)
        {
            string currItem = aSet[currI];
            
            string currCardNum = (currI + CardNum_Start + 1 + wNum).ToString();

            GameObject aCard = EngineUtils.GetChild(Wrk_Cards.transform, "wrk_" + currCardNum);

            ObjSet[cntr] = new CardObject();
            ObjSet[cntr].aCard = aCard;
            ObjSet[cntr].CardNum = currCardNum;

            SetCard(currItem, "a", ref CurrentFigure, cntr, ref Letters, 1);
            SetCard(currItem, "b", ref CurrentFigure, cntr, ref Letters, 2);
            SetCard(currItem, "c", ref CurrentFigure, cntr, ref Letters, 3);
            
            string[] wss = CurrentFigure.name.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string colorType = wss[wss.Length - 1];

            GameObject Img = GameObject.Instantiate<GameObject>(EngineUtils.GetChild(CurrentFigure.transform, "img_f" + colorType));
            Img.transform.parent = EngineUtils.GetChild(aCard.transform, "img_" + currCardNum).transform;
            Img.transform.localPosition = new Vector3(0.0f, 0.0f, Img.transform.localPosition.z);

            aCard.transform.localScale = Vector3.one;
            SetImageScale(Img.transform.GetChild(0).gameObject);

            if (currItem.Contains("-"))
            {
                Vector3 a3 = aCard.transform.localScale;
                a3.x = -1.0f;
                aCard.transform.localScale = a3;

                ObjSet[cntr].CardImage = Img.transform.GetChild(0).gameObject;
                ObjSet[cntr].bInverted = true;
            }

            ++cntr;
            aCard.SetActive(true);
        }
        
        // The answer cards must exist before the inversion check, which reads BadCards and
        // CardsSetForInversionCheck.
        SetReplacementCards();
        CheckCardsForInversion();
    }

    /// <summary>
    /// Finds the correct answer card and puts a mirrored copy of a figure into one distractor, so
    /// that distractor differs from a board figure only by orientation. If the correct card is not
    /// marked inverted, it looks for a mirrored work card showing the same figure. Otherwise it
    /// uses the correct card's own image. Only one match is substituted.
    /// </summary>
    private void CheckCardsForInversion()
    {
        for (int setIndex = 0; setIndex < CardsSetForInversionCheck.Length; setIndex++)
        {
            if (CardsSetForInversionCheck[setIndex].bItIsGoodCard == true)
            {
                bool bInvert = CardsSetForInversionCheck[setIndex].bInverted;

                if (bInvert == false)
                {
                    int cntr_lo = 0;
                    int cntr_hi = 6;

                    // Limits the scan to the columns in use: indices 1 to 4, or 0 to 5.
                    if (NumOfCardsInWindow == 4)
                    {
                        cntr_lo = 1;
                        cntr_hi = cntr_lo + MinNumOfCardsInWindow;
                    }

                    string CardImageName = string.Empty;

                    for (int j = cntr_lo; j < cntr_hi; j++)
                    {
                        if (ObjSet[j].bInverted == true)
                        {
                            // Names are compared without the (Clone) suffix that Instantiate adds,
                            // so a clone and its source match.
                            CardImageName = ObjSet[j].CardImage.name.Replace("(Clone)", string.Empty);

                            GameObject aCard = EngineUtils.GetChild(CardsSetForInversionCheck[setIndex].aCard.transform, "img_r" + CardsSetForInversionCheck[setIndex].CardNum);
                            GameObject img = aCard.transform.GetChild(0).gameObject;
                            
                            // The image may sit one level deeper inside an img_f wrapper; in that
                            // case the code steps into it.
                            if (img.name.Contains("img_f"))
                                img = img.transform.GetChild(0).gameObject;

                            string ObjName = img.name.Replace("(Clone)", string.Empty);

                            if (ObjName == CardImageName)
                            {
                                SubstituteImageInBadCards(ObjSet[j].CardImage, true);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    GameObject img = EngineUtils.GetChild(CardsSetForInversionCheck[setIndex].aCard.transform, "img_r" + CardsSetForInversionCheck[setIndex].CardNum);
                    img = img.transform.GetChild(0).gameObject;
                    SubstituteImageInBadCards(img, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the figure in one random distractor, BadCards[0] or [1], with a fitted copy of
    /// Card. The copy is mirrored unless the correct card was mirrored, so for an unmirrored answer
    /// the distractor shows the same figure flipped.
    /// </summary>
    private void SubstituteImageInBadCards(GameObject Card, bool bInvert)
    {
        string CardName = Card.name.Replace("(Clone)", string.Empty);
        
        // Integer Random.Range excludes the upper bound, so this is 0 or 1.
        int BadNum = Random.Range(0, 2) % 2;
        GameObject img;
        GameObject aCard = BadCards[BadNum].aCard;
        GameObject OldImage = null;
        // Finds the distractor's img_r holder; the figure under it is destroyed once the copy
        // takes its place.
        foreach (Transform child in aCard.transform)
        {
            if (child.name.Contains("img_r"))
            {
                OldImage = child.gameObject;
                break;
            }
        }

        img = OldImage.transform.GetChild(0).gameObject;
        if (img.name.Contains("img_f"))
            img = img.transform.GetChild(0).gameObject;

        
        // The copy is detached before scaling so SetImageScale works in world terms. It is then
        // moved into the old image's holder and position, and ObjToCheck keeps a reference to it.
        OldImage = GameObject.Instantiate<GameObject>(Card);
        OldImage.transform.parent = null;
        OldImage.transform.localScale = Vector3.one;
        SetImageScale(OldImage);
        ObjToCheck = OldImage;
      
        Vector3 wScale = OldImage.transform.localScale;
        if (bCorrectCardInverted == false)
            wScale.x *= -1;
        OldImage.transform.localScale = wScale;
        OldImage.transform.parent = img.transform.parent;
        OldImage.transform.localPosition = img.transform.localPosition;

        Destroy(img);
    }

    /// <summary>
    /// Fills the three answer cards replace_1 to replace_3. One random slot receives the image
    /// taken from the question column, and the other two receive the base figures of the letters
    /// the question card does not use. For example, if the question card is b, the distractors show
    /// the figures for a and c.
    /// </summary>
    private void SetReplacementCards()
    {
        GameObject aCard;
        Dictionary<string, GameObject> dict = new Dictionary<string, GameObject>();
        aCard = EngineUtils.GetChild(Basic_Figures.transform, "Fig_1");
        dict.Add("a", aCard);
        aCard = EngineUtils.GetChild(Basic_Figures.transform, "Fig_2");
        dict.Add("b", aCard);
        aCard = EngineUtils.GetChild(Basic_Figures.transform, "Fig_3");
        dict.Add("c", aCard);

        if (SelectedNumOfCards == 0)
        {
            // Maps the question position to an ObjSet index: four-wide positions 0 to 3 become 1
            // to 4, and six-wide positions 0 to 5 are unchanged.
            int OrigCardNum = PosOfQuestionMark + CardsNum_shift;

            if (OrigCardNum == 0)
                OrigCardNum = CardsNum_shift;

            // Slot of the correct card, 1 to 3.
            int RandNum = Random.Range(1, 4);
            if (RandNum > 3)
                RandNum = 3;

            BadCards = new CardObject[3];
            CardsSetForInversionCheck = new CardObject[3];
            int wCntr = 0;
            int invCntr = 0;
            for (int j = 1; j <= 3; j++)
            {
                aCard = EngineUtils.GetChild(Replace_Cards.transform, "replace_" + j);
                AlphaObj.SetAlpha(aCard, 1.0f);
                AlphaObj.SetAlpha(aCard, 0.0f, false);

                BadCards[invCntr] = new CardObject();

                GameObject img = EngineUtils.GetChild(aCard.transform, "img_r" + j);
                for (int currIndex = 0; currIndex < img.transform.childCount; currIndex++)
                {
                    GameObject wImage = img.transform.GetChild(currIndex).gameObject;
                    wImage.transform.parent = null;
                    Destroy(wImage);
                }

                // Distractors fill BadCards from slot 0 and advance invCntr. The correct slot's
                // entry is overwritten by the next distractor unless it is replace_3. So
                // BadCards[0] and [1] are always the distractors, and BadCards[2] is either null
                // or a correct marker with no card, which PrepareForRestart allows for.
                if (j != RandNum)
                {
                    BadCards[invCntr].bItIsGoodCard = false;
                    BadCards[invCntr].aCard = aCard;
                    CardsSetForInversionCheck[wCntr] = new CardObject();
                    CardsSetForInversionCheck[wCntr].bItIsGoodCard = false;
                    invCntr++;
                }
                else
                {
                    BadCards[invCntr].bItIsGoodCard = true;
                    CardsSetForInversionCheck[wCntr] = new CardObject();
                    CardsSetForInversionCheck[wCntr].bItIsGoodCard = true;
                    CorrectCard = aCard;
                }
                CardsSetForInversionCheck[wCntr].aCard = aCard;
                CardsSetForInversionCheck[wCntr].CardNum = j.ToString();
                wCntr++;
            }

            // Letter of the question card, read before its image is moved to the correct answer
            // card.
            string OrigLetter = Letters[OrigCardNum];
            CardObject NewCardObj = SetReplacementCard(OrigCardNum, RandNum);

            // set the remaining cards
            invCntr = 0;
            // Dictionary enumeration order decides which distractor gets which remaining letter;
            // at most two are filled.
            foreach (KeyValuePair<string, GameObject> elem in dict)
            {
                if (elem.Key != OrigLetter)
                {
                    aCard = BadCards[invCntr].aCard;

                    // A zero x scale would make the card invisible, so it is reset to one.
                    if (aCard.transform.localScale.x == 0.0f)
                        aCard.transform.localScale = Vector3.one;

                    string[] wss0 = elem.Value.name.Split("_".ToCharArray());
                    string srcCardType = wss0[wss0.Length - 1];

                    // Moves the template figure itself out of Basic_Figures into the distractor
                    // rather than cloning it; SelectImage puts a new figure in that holder next
                    // round.
                    GameObject srcFigImg = EngineUtils.GetChild(elem.Value.transform, "img_f" + srcCardType).transform.GetChild(0).gameObject;
                    srcFigImg.transform.localPosition = Vector3.zero;
                    srcFigImg.transform.localScale = Vector3.one;

                    string[] wss = aCard.name.Split("_".ToCharArray());
                    string destCardNum = wss[wss.Length - 1];

                    GameObject destFigImg = EngineUtils.GetChild(aCard.transform, "img_r" + destCardNum);
                    destFigImg.transform.localPosition = Vector3.zero;

                    srcFigImg.transform.parent = destFigImg.transform;
                    SetImageScale(srcFigImg);
                    // z -10 places the figure in front of the card face, and a z scale of 0.1
                    // flattens its depth.
                    srcFigImg.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
                    Vector3 a3 = srcFigImg.transform.localScale;
                    a3.z = 0.1f;
                    srcFigImg.transform.localScale = a3;

                    invCntr++;
                    // There are only two distractors, so the loop stops after filling both.
                    if (invCntr == 2)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Turns replace_RandNum into the correct answer by moving the figure out of the question
    /// column's work card into it. This leaves that work card's img_ holder empty, and
    /// SetFinalImage uses the empty holder to place the question mark. The CardObject is cached by
    /// name in ReplacementCards and reused across rounds.
    /// </summary>
    private CardObject SetReplacementCard(int OrigCardNum, int RandNum)
    {
        bCorrectCardInverted = false;
        string NewCard = "replace_" + RandNum;
        CorrectCardName = NewCard;
        GameObject aCard = EngineUtils.GetChild(Replace_Cards.transform, NewCard);
        CardObject NewCardObj = null;
        if (ReplacementCards.ContainsKey(NewCard) == false )
        {
            NewCardObj = new CardObject();
            ReplacementCards.Add(NewCard, NewCardObj);
        }
        else
            NewCardObj = ReplacementCards[NewCard];

        NewCardObj.aCard = aCard;
		NewCardObj.aCard.transform.localScale = Vector3.one;
		NewCardObj.bItIsGoodCard = true;

        // The work card's name suffix is its number: wrk_3 gives 3 and the holder img_3.
        string[] wss0 = ObjSet[OrigCardNum].aCard.name.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        string origCardType = wss0[wss0.Length - 1];

        string[] wss = NewCard.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        string destCardType = wss[wss.Length - 1];

        ObjSet[OrigCardNum].CardNum = origCardType;

        GameObject img = EngineUtils.GetChild(ObjSet[OrigCardNum].aCard.transform, "img_" + origCardType).transform.GetChild(0).gameObject;

        GameObject img_newParent = EngineUtils.GetChild(aCard.transform, "img_r" + destCardType);
        NewCardObj.CardImage = img;
        img_newParent.transform.localPosition = Vector3.zero;

        img.transform.parent = img_newParent.transform;
        img.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
        Vector3 ew = img.transform.localScale;
        ew.z = 0.1f;
        img.transform.localScale = ew;

        // If the work card was mirrored, the mirroring moves onto the answer card and the work
        // card goes back to normal scale. bCorrectCardInverted then stops
        // SubstituteImageInBadCards from flipping its copy.
        NewCardObj.bInverted = ObjSet[OrigCardNum].aCard.transform.localScale.x < 0.0f;
        NewCardObj.ReferenceObject = ObjSet[OrigCardNum].aCard;

        aCard.transform.localScale = Vector3.one;

		if (NewCardObj.bInverted == true)
        {
            Vector3 wScale = NewCardObj.ReferenceObject.transform.localScale;
            wScale.x *= -1.0f;
            aCard.transform.localScale = wScale;

            NewCardObj.ReferenceObject.transform.localScale = Vector3.one;

            bCorrectCardInverted = true;
        }

        return NewCardObj;
    }

    /// <summary>
    /// Picks the next window width at random but never allows three rounds in a row with the same
    /// width. Range(2, 3) always returns 2, and repeats are counted before any flip. So widths 4
    /// and 4, followed by a third pick of 4, become 6. A forced flip does not reset the counter, so
    /// the next repeat flips again.
    /// </summary>
    private void ResetGame()
    {
        PrevNumOfCardsInWindow = NumOfCardsInWindow;
        int CurrNumOfCardsInWindow = -1;

        bool b1 = Random.Range(0, 2) == 1;
        if (b1 == true)
            CurrNumOfCardsInWindow = MaxNumOfCardsInWindow;
        else
            CurrNumOfCardsInWindow = MinNumOfCardsInWindow;

        if (CurrNumOfCardsInWindow == PrevNumOfCardsInWindow)
            NumOfRepetitions++;
        else
            NumOfRepetitions = 0;

        int rr = Random.Range(2, 3);
        if (NumOfRepetitions >= rr)
        {
            if (CurrNumOfCardsInWindow == MaxNumOfCardsInWindow)
                CurrNumOfCardsInWindow = MinNumOfCardsInWindow;
            else
                CurrNumOfCardsInWindow = MaxNumOfCardsInWindow;
        }

        // Later rounds stop their columns at y 213 instead of the captured work-card heights.
        CardsShift_final = CardsShift_yWork;

        StartCoroutine(PrepareForRestart(CurrNumOfCardsInWindow));
    }

    /// <summary>
    /// Clears the old round and starts the next one. It fades the distractors, slides the window
    /// panels if the width changes, and marks old column objects with _old. It then builds the new
    /// round above the view and, when widening, fades out the empty side cards.
    /// </summary>
    private IEnumerator PrepareForRestart(int CurrNumOfCards)
    {
        float HidingTime = 0.5f;

        // Lowers the recycling line by the same 213 units that later rounds are shifted down.
        yThreshold = Orig_yThreshold - CardsShift_yWork;

        // Hide old replacement cards
        bShowReplacementCards = true;
        for (int i = 0; i < BadCards.Length; i++)
        {
            // Slot 2 may be null or the correct card's marker without a card; see
            // SetReplacementCards.
            if (BadCards[i] == null)
                continue;

            if (BadCards[i].bItIsGoodCard == false)
                AlphaObj.CreateAlphaObj(BadCards[i].aCard, 0.0f, true, HidingTime, true, false);
        }

        yield return new WaitForSeconds(HidingTime);

        float SlidingTime = 0.5f;
        bCreateWhiteCards = false;

        if (PrevNumOfCardsInWindow != CurrNumOfCards)
        {
            SoundObject.PlaySound("Logic/Windows", 0.17f);

            if (CurrNumOfCards == MaxNumOfCardsInWindow)
            {  
                // Widening: SetFigures will put white filler cards into columns 0 and 5, so the
                // new outer columns spin in with content.
                bCreateWhiteCards = true;

                Vector3 pos = LeftWindow.transform.position;
                pos.x = -shift_6;
                MovingObj.CreateMovingObject(LeftWindow, pos, false, false, SlidingTime, false);
                pos.x = shift_6;
                MovingObj.CreateMovingObject(RightWindow, pos, false, false, SlidingTime, false);

                yield return new WaitForSeconds(SlidingTime + 0.1f);
            }
            else // MinNumOfCardsInWindow == 4 
            {
                Vector3 pos = LeftWindow.transform.position;
                pos.x = -shift_4;
                MovingObj.CreateMovingObject(LeftWindow, pos, false, false, SlidingTime, false);
                pos.x = shift_4;
                MovingObj.CreateMovingObject(RightWindow, pos, false, false, SlidingTime, false);

                yield return new WaitForSeconds(Mathf.Max(HidingTime, SlidingTime) + 0.1f);

                GameObject Card_left = EngineUtils.GetChild(CardsHolder.transform, "MovingCards_1");
                GameObject Card_right = EngineUtils.GetChild(CardsHolder.transform, "MovingCards_6");
                
                // When narrowing, the correct answer image also fades if its card sits within 10
                // units of column 1 or 6, before those columns are destroyed.
                float CorrectCardPos = CorrectCard.transform.position.x;
                float Card_left_pos = Card_left.transform.position.x;
                float Card_right_pos = Card_right.transform.position.x;

                GameObject img;
                if (Mathf.Abs(CorrectCardPos - Card_left_pos) < 10.0f || Mathf.Abs(CorrectCardPos - Card_right_pos) < 10.0f)
                {
                    img = EngineUtils.GetChild(CorrectCard.transform, "img");
                    AlphaObj.CreateAlphaObj(img, 0.0f, true, HidingTime, true, true);
                }

                GameObject dummy = EngineUtils.GetChild(Card_left.transform, "HighestCard");
                img = EngineUtils.GetChild(dummy.transform, "img_1");
                AlphaObj.CreateAlphaObj(img, 0.0f, true, HidingTime, true, true);

                dummy = EngineUtils.GetChild(Card_right.transform, "HighestCard");
                img = EngineUtils.GetChild(dummy.transform, "img_6");
                AlphaObj.CreateAlphaObj(img, 0.0f, true, HidingTime, true, true);
                
                yield return new WaitForSeconds(HidingTime + 0.3f);

                AlphaObj.SetAlpha(EmptyCards, 1.0f);
                EmptyCards.SetActive(true);

                // Columns 1 and 6 are not rebuilt for a four-wide board, so they are destroyed and
                // the empty side cards are shown instead.
                Destroy(Card_left);
                Destroy(Card_right);
            }
        }

        Vector3 pos1 = MovingCards_Block.transform.position;
        pos1.z = MovingCards_Block_zFar;
        MovingCards_Block.transform.position = pos1;
        foreach (GameObject gObj in MovingCardsArray)
        {
            if (gObj != null)
            {
                // Old columns are renamed so that name lookups for LowestCard, MiddleCard and
                // HighestCard find only the new cards. SetFigures parents each old column under
                // its new one, and MoveCards destroys a child whose name contains MovingCards at
                // each wrap.
                gObj.name += "_old";

                GameObject LowestCard = EngineUtils.GetChild(gObj.transform, "LowestCard");
                GameObject HighestCard = EngineUtils.GetChild(gObj.transform, "HighestCard");
                GameObject MiddleCard = EngineUtils.GetChild(gObj.transform, "MiddleCard");

                LowestCard.name += "_old";
                HighestCard.name += "_old";
                MiddleCard.name += "_old";

            }
        }
        
        // The new round starts at Cards_y_Continue, above the window, and spins in because
        // bSceneStarted is already true.
        InitializeGame(NumOfQuestionMarks, CurrNumOfCards, Cards_y_Continue);

        if (CurrNumOfCards == MaxNumOfCardsInWindow)
        {
            HidingTime = 0.3f;
            AlphaObj.CreateAlphaObj(EmptyCards, 0.0f, true, HidingTime, true, false);

            yield return new WaitForSeconds(HidingTime + 0.3f);

            EmptyCards.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a drag on the answer card under the pointer, tested against each renderer's world
    /// bounds. The i-th child is paired with ThreeCards[i], which, raised by yShift, becomes the
    /// return position. Only the first hit is used, and further presses are ignored until the drop
    /// has been handled.
    /// </summary>
    private void CheckMouse()
    {
        GeneralGameObject.ClearObjectsList();

        Vector3 mousePos = Camera.main.ScreenToWorldPoint(InputMT.mousePosition);

        int i = 0;
        foreach (Transform ChildTransform in Replace_Cards.transform)
        {
            GameObject aCard = ChildTransform.gameObject;
            Bounds curBound = aCard.GetComponent<Renderer>().bounds;

            if (mousePos.x >= curBound.min.x && mousePos.x <= curBound.max.x)
            {
                if (mousePos.y >= curBound.min.y && mousePos.y <= curBound.max.y)
                {
                    ButtonObjParams btnObj = null;

                    // Reuses the button wrapper if one already exists for this card;
                    // GeneralObjectsList is keyed by the object.
                    if (GeneralGameObject.GeneralObjectsList.ContainsKey(aCard) == false)
                        btnObj = ButtonObj.CreateButtonObj(aCard, ButtonAreaType.RectBtn, ButtonGroupType.Draggable, ButtonType.TactButton);
                    else
                        btnObj = GeneralGameObject.GeneralObjectsList[aCard].btnObj;

                    EngineScript.MouseWorldCoords = mousePos;
                    DraggedObj.CurrentDraggedObj = new DraggedObj(btnObj.gObj, true);

                    GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[btnObj.gObj];
                    Vector3 aWork = ThreeCards[i];
                    aWork.y += yShift;
                    GGO.OrigPos = aWork;

                    bAllowCardsDragging = false;

                    break;
                }
            }

            i++;
        }
    }

    /// <summary>
    /// Handler for DraggedObjReleased. It ignores drops while all buttons are locked or when no
    /// object comes with the event.
    /// </summary>
    private void CheckPosition(ButtonObjParams btnObj)
    {
        if (ButtonsGroup.bAllLocked == true)
            return;

        if (btnObj == null)
            return;

        GameObject gObj = btnObj.gObj;
        if (gObj == null)
            return;

        StartCoroutine(PositionCheck(btnObj));
    }

    /// <summary>
    /// Accepts a drop only if it lands within MinDistToFinalPos of FinalPos in the XY plane and the
    /// card's name equals CorrectCardName. A correct card dropped 90 units away snaps in. A wrong
    /// card dropped right on target, or any card 150 units away, slides back.
    /// </summary>
    private IEnumerator PositionCheck(ButtonObjParams btnObj)
    {
        bAllowCardsDragging = false;

        GameObject gObj = btnObj.gObj;
        if (GeneralGameObject.GeneralObjectsList.ContainsKey(gObj) == false)
            yield break;

        ButtonsGroup.LockAll(ButtonGroupType.Common);
        btnObj.bLocked = true;

        GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[gObj];

        Vector3 diff = gObj.transform.position - FinalPos;
        float MovingInterval = 0.3f;

        bool bFixPosition = false;
        Vector3 wPos = FinalPos;

        // Placed cards go 20 units in z from the first column; returning cards use their stored z.
        float FinalZ = MovingCardsArray[CardNum_Start].transform.position.z - 20.0f;

        wPos.z = gObj.transform.position.z;
        bool bHideQuestionMark = false;
        if (MinDistToFinalPos >= new Vector2(diff.x, diff.y).magnitude && btnObj.gObj.name == CorrectCardName)
        {
            bHideQuestionMark = true;
            MovingObj.CreateMovingObject(gObj, wPos, false, true, MovingInterval, true);
            SoundObject.PlaySound("Service/PlaceFixed", 1.0f, 1.0f, false, false);
            bFixPosition = true;
            yield return new WaitForSeconds(MovingInterval + 0.15f);
        }
        else
        {
            wPos = GGO.OrigPos;
            FinalZ = GGO.OrigPos.z;
            wPos.z = gObj.transform.position.z;

            // The slide sound plays only when the card is more than 80 units from its slot.
            Vector3 diff1 = gObj.transform.position - GGO.OrigPos;
            if (new Vector2(diff1.x, diff1.y).magnitude > 80.0f)
                SoundObject.PlaySound("Service/Slide", 1.0f, 1.0f, false, false);
            MovingObj.CreateMovingObject(gObj, wPos, false, false, MovingInterval, false);
            yield return new WaitForSeconds(MovingInterval);

            // Back at the raised slot, the card gets its z restored and then drops by yShift over
            // 0.1 s, landing where ShowReplacementCards placed it.
            wPos.z = FinalZ;
            gObj.transform.position = wPos;
            wPos.y -= yShift;

            float wTime = 0.1f;
            MovingObj.CreateMovingObject(gObj, wPos, false, false, wTime, false);
            yield return new WaitForSeconds(wTime + 0.05f);
        }

        if (bHideQuestionMark == true)
        {
            // Detaching keeps the question mark from being destroyed with the old column next
            // round. bStopGlowing ends both Glowing loops.
            QuestionMark.transform.parent = null;
            QuestionMark.SetActive(false);
            bStopGlowing = true;
            
            // Moves the figure from the dropped card's img_rN holder into the question column's
            // top card, holder img_N, and shows that column's Card_N again, so the answer appears
            // on the board.
            string[] wss = gObj.name.Split("_".ToCharArray());
            string CardNum = wss[wss.Length - 1];

            GameObject imgObj_0 = EngineUtils.GetChild(gObj.transform, "img_r" + CardNum);
            GameObject imgObj = imgObj_0.transform.GetChild(0).gameObject;
            
            wss = CardWithQuestionMark.name.Split("_".ToCharArray());
            string wCardNum = wss[wss.Length - 1];

            GameObject HighestCard = EngineUtils.GetChild(CardWithQuestionMark.transform, "HighestCard");
            GameObject img_wObj = EngineUtils.GetChild(HighestCard.transform, "img_" + wCardNum);

            imgObj.transform.parent = img_wObj.transform;
            Vector3 pos = imgObj.transform.localPosition;
            pos.z = 0.0f;
            imgObj.transform.localPosition = pos;

            gObj.SetActive(false);

            GameObject Card = EngineUtils.GetChild(HighestCard.transform, "Card_" + wCardNum);
            Card.SetActive(true);
        }

        Vector3 pos2 = gObj.transform.position;
        pos2.z = FinalZ;
        gObj.transform.position = pos2;

        if (bFixPosition == true)
        {
            bAllowCardsDragging = false;

            SoundObject.PlaySound("GameFinished", 1.0f, 1.0f, false, false);

            float AppearingInterval = 0.7f;
            GameObject Ramka = null;
            if (NumOfCardsInWindow == 6)
            {
                Ramka = complite_form6;
            }
            else
            {
                Ramka = complite_form4;
            }

            Ramka.SetActive(true);
            AlphaObj.SetAlpha(Ramka, 0.0f);
            AlphaObj.CreateAlphaObj(Ramka, 1.0f, true, AppearingInterval, true, false);

            GameObject StarsParent = null;

            // GreetingsCntr cycles through 1, 2 and 0. Two rounds out of three play a random voice
            // clip numbered 1 to 9, written with two digits; every third round runs PlayFinalSound
            // and its effects.
            GreetingsCntr++;
            GreetingsCntr = GreetingsCntr % MaxGreetings;
            if (GreetingsCntr != 0)
            {
                int idx = Random.Range(1, 10);

                SoundObject.SoundInfo PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo("ObjectsInfo/R_" + idx.ToString("D2"),
                    1.0f, 1.0f, false, false);

                // Waits for the clip plus 0.4 s before fading out the frame.
                yield return new WaitForSeconds(PlayedSoundInfo.clip.length + 0.4f);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
                
                float Delay = PlayFinalSound();
                yield return new WaitForSeconds(Delay + 0.3f);
            }

            AlphaObj.CreateAlphaObj(Ramka, 0.0f, true, AppearingInterval, true, false);

            yield return new WaitForSeconds(AppearingInterval);

            // The round is finished; input stays locked until Jump unlocks it after the new answer
            // cards land.
            ResetGame();
        }
        else
        {
            // Wrong or missed drop: allows dragging again and unlocks the card.
            bAllowCardsDragging = true;
            btnObj.bLocked = false;
            ButtonsGroup.UnlockAllGroups();
        }
    }

    /// <summary>
    /// After 0.5 s, starts one MoveCards coroutine per column; lower indices get higher speeds.
    /// Speed is SpeedCoef × (10 + index) × 387 / (1 + index × TimeShiftBetweenWheels). Column 0
    /// gets 1.5 × 10 × 387 / 1.0 = 5805 units per second, and column 3 gets 1.5 × 13 × 387 / 1.9 ≈
    /// 3972.
    /// </summary>
    private IEnumerator StartMovingCards()
    {
        yield return new WaitForSeconds(0.5f);

        FixedCardsCntr = 0;

        int TurnsMin = 10;

        float MinRotationTime = 1.0f;

        RotateSoundInfo = SoundObject.PlaySound_ReturnInfo("Logic/Rotation", 0.67f);

        for (int currNum = CardNum_Start; currNum <= CardNum_End; ++currNum)
        {
            // This local shadows the field only in the speed formula; MoveCards still stops at the
            // field NumOfTurns.
            int NumOfTurns = TurnsMin + currNum;
            float RotationTime = MinRotationTime + currNum * TimeShiftBetweenWheels;
            float speed = SpeedCoef * NumOfTurns * (BorderSize.y + CardsDist) / RotationTime;
            StartCoroutine(MoveCards(currNum, speed));
            
        }
    }

    /// <summary>
    /// Scrolls a column down and recycles its cards. Each time the lowest card passes yThreshold,
    /// the three roles rotate and the former lowest card is placed one spacing, BorderSize.y +
    /// CardsDist, above the middle one. At most one wrap happens per frame, and after NumOfTurns
    /// wraps the column hands over to FinalSlide.
    /// </summary>
    private IEnumerator MoveCards(int CardsSetNum, float speed)
    {
        TurnsCntrs[CardsSetNum] = 0;

        GameObject CardsSet = MovingCardsArray[CardsSetNum];
        GameObject LowestCard = EngineUtils.GetChild(CardsSet.transform, "LowestCard");
        GameObject HighestCard = EngineUtils.GetChild(CardsSet.transform, "HighestCard");
        GameObject MiddleCard = EngineUtils.GetChild(CardsSet.transform, "MiddleCard");

        bool bFixed = false;

        while (bFixed == false)
        {
            Vector3 pos = CardsSet.transform.position;
            pos.y -= speed * Time.deltaTime;
            CardsSet.transform.position = pos;

            pos = LowestCard.transform.position;
            if (pos.y <= yThreshold)
            {
                // Removes one leftover child per wrap, such as an old column or a white filler
                // card renamed with _old.
                foreach (Transform child in CardsSet.transform)
                {
                    if (child.name.Contains("MovingCards") == true)
                    {
                        child.parent = null;
                        Destroy(child.gameObject);
                        break;
                    }
                }

                GameObject wCard = LowestCard;
                LowestCard = MiddleCard;
                MiddleCard = HighestCard;
                HighestCard = wCard;

                Vector3 wPos = HighestCard.transform.position;
                wPos.y = MiddleCard.transform.position.y + BorderSize.y + CardsDist;
                HighestCard.transform.position = wPos;
                TurnsCntrs[CardsSetNum]++;
            }

            if (TurnsCntrs[CardsSetNum] >= NumOfTurns)
                bFixed = true;
            else
                yield return null;
        }

        StartCoroutine(FinalSlide(CardsSetNum));
    }

    /// <summary>
    /// Eases a card down to Final_y over 0.5 s using 1 − cos(π/2 · t / 0.5), then plays Falling1,
    /// Falling2 or Falling3 by arrival order and bounces the card. At t = 0.25 s the card has
    /// covered about 29% of the way. The loop ends once y reaches Final_y, and the position is then
    /// set exactly; if Final_y is not below the start, the card snaps straight there.
    /// </summary>
    private IEnumerator SlideDown(GameObject gObj, float Final_y, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        FallingCardsCntr++;

        float diff = gObj.transform.position.y - Final_y;
        float Start_y = gObj.transform.position.y;
        float t = 0.0f;
        Vector3 pos = Vector3.zero;
        pos.y = Start_y;
        while (pos.y > Final_y)
        {
            t += Time.deltaTime;
            pos = gObj.transform.position;
            pos.y = Start_y + (Final_y - Start_y) * (1.0f - Mathf.Cos(Mathf.PI / 2.0f * t / 0.5f));
            gObj.transform.position = pos;

            yield return null;
        }

        pos = gObj.transform.position;
        pos.y = Final_y;
        gObj.transform.position = pos;
        SoundObject.PlaySound("Logic/Falling" + FallingCardsCntr, 0.25f);

        StartCoroutine(Jump(gObj, JumpAmplitude, JumpInterval));
    }

    /// <summary>
    /// Stops a column so that its top card lands on CardInfo.CardPosition. The column number comes
    /// from the root name (MovingCards_3 gives 3) and selects the image to show. The drop distance
    /// is the top card's height above the target, eased over SlidingInterval in the same way as
    /// SlideDown.
    /// </summary>
    private IEnumerator FinalSlide(int SetNum)
    {
        CardInfo CardInfo = FinalCardsSet[SetNum];
        GameObject CardsSet = CardInfo.CardsSet;
        GameObject HighestCard = EngineUtils.GetChild(CardInfo.CardsSet.transform, "HighestCard");

        string[] wss0 = CardsSet.name.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        int ws = int.Parse(wss0[wss0.Length - 1]);

        SetFinalImage(HighestCard, ws);
        float diff = HighestCard.transform.position.y - CardInfo.CardPosition.y;
        float Start_y = CardsSet.transform.position.y;
        float Final_y = Start_y - diff;

        float t = 0.0f;
        Vector3 pos = Vector3.zero;
        pos.y = Start_y;
        while (pos.y > Final_y)
        {
            t += Time.deltaTime;
            pos = CardsSet.transform.position;
            pos.y = Start_y + (Final_y - Start_y) * (1.0f - Mathf.Cos(Mathf.PI / 2.0f * t / SlidingInterval));
            CardsSet.transform.position = pos;

            yield return null;
        }

        // Arrival order picks the stop sound: Stop1, Stop2 and so on.
        FixedCardsCntr++;
        SoundObject.PlaySound("Logic/Stop" + FixedCardsCntr, 0.67f);

        pos = CardsSet.transform.position;
        pos.y = Final_y;
        CardsSet.transform.position = pos;

        // Only the top card stays visible once the column has stopped.
        EngineUtils.GetChild(CardsSet.transform, "LowestCard").SetActive(false);
        EngineUtils.GetChild(CardsSet.transform, "MiddleCard").SetActive(false);

        // The last column to stop shows the answer cards, once per round through
        // bShowReplacementCards.
        if (FixedCardsCntr >= NumOfCardsInWindow)
        {
            if (bShowReplacementCards == true)
            {
                bShowReplacementCards = false;
                StartCoroutine(ShowReplacementCards());
            }
        }
    }

    /// <summary>
    /// Lifts gObj by up to Amplitude along a half sine over Interval seconds, then restores its
    /// height; with the defaults, that is a 30-unit hop lasting 0.3 s. The third finished bounce,
    /// one per answer card, enables dragging and unlocks the buttons.
    /// </summary>
    private IEnumerator Jump(GameObject gObj, float Amplitude, float Interval)
    {
        float Start_y = gObj.transform.position.y;
        float t = 0.0f;
        Vector3 pos = Vector3.zero;
        pos.y = Start_y;

        bool bJump = true;
        while (bJump == true)
        {
            pos = gObj.transform.position;
            pos.y = Start_y + Amplitude * Mathf.Sin(Mathf.PI * t);
            gObj.transform.position = pos;
            t += Time.deltaTime / Interval;

            if (t >= 1.0f)
                bJump = false;

            yield return null;
        }

        pos = gObj.transform.position;
        pos.y = Start_y;
        gObj.transform.position = pos;

        JumpingCardsCntr++;
        if (JumpingCardsCntr >= 3)
        {
            bAllowCardsDragging = true;
            ButtonsGroup.UnlockAllGroups();
        }

        // Returns the column block to z 0 after ShowReplacementCards moved it forward.
        pos = MovingCards_Block.transform.position;
        pos.z = 0.0f;
        MovingCards_Block.transform.position = pos;
    }

    /// <summary>
    /// Replaces the random image on a column's top card with the pattern figure from work card
    /// wrk_SetNum. A work card left empty by SetReplacementCard marks the question column. There,
    /// the card face is hidden, the question mark is attached instead, and FinalPos and
    /// CardWithQuestionMark are set from column SetNum − 1.
    /// </summary>
    private void SetFinalImage(GameObject gObj, int SetNum)
    {
        GameObject aCard = EngineUtils.GetChild(Wrk_Cards.transform, "wrk_" + SetNum);

        GameObject img = EngineUtils.GetChild(gObj.transform, "img_" + SetNum);

        Destroy(img.transform.GetChild(0).gameObject);

        GameObject wImg = EngineUtils.GetChild(aCard.transform, "img_" + SetNum);
        if ((wImg.transform.childCount) > 0)
        {
            GameObject wObj = wImg.transform.GetChild(0).gameObject;
            wObj.transform.parent = img.transform;
            Vector3 wScale = wObj.transform.localScale;
            wScale.z = 0.1f;
            wObj.transform.localScale = wScale;
            wObj.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
        }
        else
        {
            GameObject card = EngineUtils.GetChild(gObj.transform, "Card_" + SetNum);
            QuestionMark_ParentNum = "_f" + SetNum;
            card.SetActive(false);

            QuestionMark.transform.parent = img.transform;
            QuestionMark.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
            QuestionMark.SetActive(true);
            AlphaObj.SetAlpha(QuestionMark, 1.0f);

            int cntr = SetNum - 1;
            // Target x comes from the card face; y comes from the captured work-card position, and
            // z is that position's z minus 10.
            FinalPos = new Vector3(card.transform.position.x, MovingCards[cntr].y, MovingCards[cntr].z - 10.0f);
            CardWithQuestionMark = MovingCardsArray[cntr];
        }
    }

    /// <summary>
    /// Swings the renderer's alpha back and forth between alpha_min and alpha_max, changing it by
    /// 1/Interval per second, until bStopGlowing is set. With Interval 2.5 and a range of 0.3 to
    /// 1.0, one sweep takes 0.7 × 2.5 = 1.75 s. Alpha starts moving up when it is below the
    /// maximum.
    /// </summary>
    private IEnumerator Glowing(GameObject gObj, float Interval, float alpha_min, float alpha_max)
    {
        float dir = 1.0f;
        float currAlpha = gObj.GetComponent<Renderer>().sharedMaterial.color.a;
        if (currAlpha < alpha_max)
            dir = 1.0f;
        else
            dir = -1.0f;

        while (bStopGlowing == false)
        {
            float dt = Time.deltaTime / Interval;
            currAlpha += dt * dir;
            if (dir > 0.0f)
            {
                if (currAlpha >= alpha_max)
                    dir = -1.0f;
            }

            if (dir < 0.0f)
            {
                if (currAlpha <= alpha_min)
                    dir = 1.0f;
            }

            AlphaObj.SetAlpha(gObj, currAlpha);
            yield return null;
        }
    }

    /// <summary>
    /// Brings the column block forward and makes the answer cards visible. Each card starts at y
    /// 645 over its home x and z and slides down to its home y after a small random delay. The
    /// question-mark glow then starts.
    /// </summary>
    private IEnumerator ShowReplacementCards()
    {
        Vector3 pos = MovingCards_Block.transform.position;
        pos.z = MovingCards_Block_zForward;
        MovingCards_Block.transform.position = pos;

        Replace_Cards.SetActive(true);
        pos = Replace_Cards.transform.position;
        pos.y = 205.0f;
        pos.z = 0.0f;
        Replace_Cards.transform.position = pos;

        FallingCardsCntr = 0;
        for (int currNum = 0; currNum < 3; ++currNum)
        {
            GameObject aWork = EngineUtils.GetChild(Replace_Cards.transform, "replace_" + (currNum + 1));
            AlphaObj.SetAlpha(aWork, 1.0f);
            AlphaObj.SetAlpha(aWork, 0.0f, false);

            aWork.transform.parent = Replace_Cards.transform;
            aWork.transform.localScale = Vector3.one;
            pos = aWork.transform.position;
            pos.x = ThreeCards[currNum].x;
            pos.y = 645.0f;
            pos.z = ThreeCards[currNum].z;
            aWork.transform.position = pos;
            aWork.SetActive(true);

            float delay = Random.Range(0.05f, 0.12f);
            StartCoroutine(SlideDown(aWork, ThreeCards[currNum].y, delay));
        }

        yield return new WaitForSeconds(0.3f);

        bStopGlowing = false;
        GameObject quest_shine = EngineUtils.GetChild(QuestionMark.transform, "quest_shine");
        float interval = 2.5f;
        float alphaMin = 0.3f;
        StartCoroutine(Glowing(quest_shine, interval, alphaMin, 1.0f));

        GameObject quest = EngineUtils.GetChild(QuestionMark.transform, "quest");
        StartCoroutine(Glowing(quest, interval, alphaMin, 1.0f));
    }

    /// <summary>
    /// Builds a three-card column for each wrk_N child whose index N − 1 lies inside the window
    /// range. Each column root, MovingCards_N, holds MiddleCard at Cards_y, HighestCard one card
    /// height plus CardsDist above it, and LowestCard the same distance below, each with a random
    /// figure. The stop position stored in FinalCardsSet uses Cards_y, or CardsShift_final once
    /// that is non-zero.
    /// </summary>
    private void SetFigures(float Cards_y)
    {
        Replace_Cards.SetActive(false);
        Vector3 pos = Replace_Cards.transform.position;
        pos.z = ReplCardsHidingZ;
        Replace_Cards.transform.position = pos;

        int cntr = 0;
        bool CreateNewWhiteCards = true;
        foreach (Transform wrkCards in Wrk_Cards.transform)
        {
            Transform wrk = wrkCards;
            List<GameObject> CardList = new List<GameObject>();

            string[] wss = wrk.name.Split("_".ToCharArray());
            string lastObjFromName = wss[wss.Length - 1];
            // The column index is the name number minus one, so wrk_1 is index 0; a four-wide
            // board skips indices 0 and 5.
            cntr = int.Parse(lastObjFromName) - 1;

            if (cntr < CardNum_Start || cntr > CardNum_End)
                continue;

            GameObject remWhiteCards = null;
            // The previous round's column is kept and reparented under the new one, so it spins
            // away with it.
            if (MovingCardsArray[cntr] != null)
            {
                remWhiteCards = MovingCardsArray[cntr];
            }
            MovingCardsArray[cntr] = new GameObject("MovingCards_" + lastObjFromName);
            CardInfo FinalCardsSetItem = new CardInfo();
            FinalCardsSet[cntr] = FinalCardsSetItem;

            FinalCardsSetItem.CardsSet = MovingCardsArray[cntr];
            FinalCardsSetItem.OrigCard = wrk.gameObject;

            GameObject aWork = Instantiate<GameObject>(wrk.gameObject);
            pos = wrk.transform.position;
            if (CreateNewWhiteCards == true)
            {
                MovingCardsZ = middle_hole_bg.transform.position.z - 10.0f;
                CreateNewWhiteCards = false;
            }
            
            pos.y = Cards_y;
            float SavedX = pos.x;
            aWork.transform.position = pos;

            if (CardsShift_final != 0.0f)
               pos.y = CardsShift_final;

            FinalCardsSetItem.CardPosition = pos;
            
            aWork.name = "MiddleCard";

            GameObject CardLower = GameObject.Instantiate<GameObject>(aWork);
            CardLower.name = "HighestCard";
            GameObject CardUpper = GameObject.Instantiate<GameObject>(aWork);
            CardUpper.name = "LowestCard";

            pos = CardLower.transform.position;
            pos.y += CardLower.GetComponent<Renderer>().bounds.size.y + CardsDist;
            CardLower.transform.position = pos;
            pos = CardUpper.transform.position;
            pos.y -= CardUpper.GetComponent<Renderer>().bounds.size.y + CardsDist;
            CardUpper.transform.position = pos;

            pos = MovingCardsArray[cntr].transform.position;
            // The root sits at the bottom edge of LowestCard, so the whole column is positioned
            // from below.
            pos.y = CardUpper.transform.position.y - CardUpper.GetComponent<Renderer>().bounds.extents.y;
            pos.x = SavedX;
            MovingCardsArray[cntr].transform.position = pos;
            if (remWhiteCards != null)
            {
                remWhiteCards.transform.parent = MovingCardsArray[cntr].transform;
                pos = remWhiteCards.transform.localPosition;
                pos.z = 0.0f;
                remWhiteCards.transform.localPosition = pos;
            }

            string clrType = wss[wss.Length - 1];
            GameObject img = EngineUtils.GetChild(CardUpper.transform, "img_" + clrType);
            img.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            GetCardImage(img, ref CardList);

            img = EngineUtils.GetChild(CardLower.transform, "img_" + clrType);
            img.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            GetCardImage(img, ref CardList);

            img = EngineUtils.GetChild(aWork.transform, "img_" + clrType);
            img.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            GetCardImage(img, ref CardList);

            CardUpper.transform.parent = MovingCardsArray[cntr].transform;
            CardLower.transform.parent = MovingCardsArray[cntr].transform;
            aWork.transform.parent = MovingCardsArray[cntr].transform;

            MovingCardsArray[cntr].transform.parent = CardsHolder.transform;
            pos = CardUpper.transform.localPosition;
            pos.z = -10.0f;
            CardUpper.transform.localPosition = pos;
            pos = CardLower.transform.localPosition;
            pos.z = -10.0f;
            CardLower.transform.localPosition = pos;
            pos = aWork.transform.localPosition;
            pos.z = -10.0f;
            aWork.transform.localPosition = pos;

            pos = MovingCardsArray[cntr].transform.localPosition;
            MovingCardsArray[cntr].transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
        }

        // White filler cards named MovingCards_1_old and MovingCards_6_old go under columns 0 and
        // 5, so MoveCards removes them on the first wraps in the same way as old columns.
        if (bCreateWhiteCards == true)
        {
            GameObject AddCardLeft = EngineUtils.GetChild(AdditionalCards.transform, "AdditionalCard_LEFT");
            GameObject WhiteCard = Instantiate<GameObject>(AddCardLeft);
            WhiteCard.name = "MovingCards_1_old";
            WhiteCard.transform.position = AddCardLeft.transform.position;
            AlphaObj.SetAlpha(WhiteCard, 1.0f);
            WhiteCard.SetActive(true);
            WhiteCard.transform.parent = MovingCardsArray[0].transform;
            pos = WhiteCard.transform.localPosition;
            pos.z = -10.0f;
            pos.x = 0.0f;
            WhiteCard.transform.localPosition = pos;

            GameObject AddCardRight = EngineUtils.GetChild(AdditionalCards.transform, "AdditionalCard_RIGHT");
            WhiteCard = Instantiate<GameObject>(AddCardRight);
            WhiteCard.name = "MovingCards_6_old";
            WhiteCard.transform.position = AddCardRight.transform.position;
            AlphaObj.SetAlpha(WhiteCard, 1.0f);
            WhiteCard.SetActive(true);
            WhiteCard.transform.parent = MovingCardsArray[5].transform;
            pos = WhiteCard.transform.localPosition;
            pos.z = -10.0f;
            pos.x = 0.0f;
            WhiteCard.transform.localPosition = pos;
        }

    }

    /// <summary>
    /// Clones a random figure from the first six PERSY children under Parent at z −25, adds it to
    /// FigList and fits it to the card. The outer loop ends after the first placement, so each call
    /// adds one figure; PERSY needs at least six children.
    /// </summary>
    private void GetCardImage(GameObject Parent, ref List<GameObject> FigList)
    {
        int i = 6;

        foreach (Transform child in PERSY.transform)
        {
            bool Find = true;

            GameObject persy = null;
            while (Find == true)
            {
                int childIdx = Random.Range(0, i) % i;
                persy = PERSY.transform.GetChild(childIdx).gameObject;
                persy = Instantiate<GameObject>(persy);
                if (FigList.Contains(persy) == false)
                {
                    FigList.Add(persy);
                    Find = false;
                    persy.transform.parent = Parent.transform;
                    Vector3 pos = Vector3.zero;
                    pos.z = -25.0f;
                    persy.transform.localPosition = pos;
                }
            }

            SetImageScale(persy);

            if (Find == false)
                break;
        }
    }

    /// <summary>
    /// Fits a figure to 85% of the card: scale = 0.85 × min(313 / mesh width, 361 / mesh height). A
    /// mesh of 200 × 400 gets 0.85 × min(1.565, 0.9025) ≈ 0.767. The object is detached while
    /// scaled and reattached through the parent property, which in Unity keeps world scale, so the
    /// size holds in world units. The object needs a MeshFilter.
    /// </summary>
    private void SetImageScale(GameObject gObj)
    {
        Transform parent = gObj.transform.parent;
        gObj.transform.parent = null;
        gObj.transform.localScale = Vector3.one;
        float wScale = 1.0f;
        MeshFilter meshFlt = gObj.GetComponent<MeshFilter>();
        Mesh aMesh = meshFlt.mesh;
        float wWidth = CardSize.x / aMesh.bounds.size.x;
        float wHeight = CardSize.y / aMesh.bounds.size.y;

        wScale = Mathf.Min(wWidth, wHeight);
        wScale *= 0.85f;

        gObj.transform.localScale = new Vector3(wScale, wScale, 1.0f);

        gObj.transform.parent = parent;
    }

    /// <summary>
    /// Gives Fig_1, Fig_2 and Fig_3 three different figures; the shared list stops SelectImage from
    /// reusing one.
    /// </summary>
    private void SetBasicFigures()
    {
        List<GameObject> CurrentStaticFigures = new List<GameObject>();

        GameObject A_Fig = EngineUtils.GetChild(Basic_Figures.transform, "Fig_1");
        SelectImage(ref CurrentStaticFigures, A_Fig);
     
        A_Fig = EngineUtils.GetChild(Basic_Figures.transform, "Fig_2");
        SelectImage(ref CurrentStaticFigures, A_Fig);

        A_Fig = EngineUtils.GetChild(Basic_Figures.transform, "Fig_3");
        SelectImage(ref CurrentStaticFigures, A_Fig);
    }

    /// <summary>
    /// Draws PERSY children at random until one is neither already chosen nor in BadObjectsList. It
    /// then replaces whatever sits in the card's img_fN holder with a clone at z −20. PERSY must
    /// have enough eligible children, or the loop does not end.
    /// </summary>
    private void SelectImage(ref List<GameObject> SelectedObjects, GameObject aCard)
    {
        string[] wss0 = aCard.name.Split("_".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        string num_x = wss0[wss0.Length - 1];
        int childNum = PERSY.transform.childCount;

        int cntr = Random.Range(0, childNum) % childNum;
        GameObject persy = PERSY.transform.GetChild(cntr).gameObject;
        while (SelectedObjects.Contains(persy) || BadObjectsList.Contains(persy.name))
        {
            cntr = Random.Range(0, childNum) % childNum;
            persy = PERSY.transform.GetChild(cntr).gameObject;
        }
        SelectedObjects.Add(persy);

        {
            GameObject NewPersy = Instantiate<GameObject>(persy);
            GameObject Img = EngineUtils.GetChild(aCard.transform, "img_f" + num_x);

            if (Img.transform.childCount > 0)
            {
                for (int currIndex = 0; currIndex < Img.transform.childCount; currIndex++)
                {
                    GameObject wImage = Img.transform.GetChild(currIndex).gameObject;
                    wImage.transform.parent = null;
                    Destroy(wImage);
                }

            }

            NewPersy.transform.parent = Img.transform;
            NewPersy.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
        }
    }

    /// <summary>
    /// When the token contains aLetter, makes Fig_FigNum the current figure and records the letter
    /// for slot ObjCntr; letters checked later override earlier ones.
    /// </summary>
    private void SetCard(string anElement, string aLetter, ref GameObject CurrentFigure, int ObjCntr, ref string[] Letters, int FigNum)
    {
        if (anElement.Contains(aLetter))
        {
            CurrentFigure = EngineUtils.GetChild(Basic_Figures.transform, "Fig_" + FigNum);

            int Idx = UnusedElements.IndexOf(aLetter);
            if (Idx >= 0)
                UnusedElements.RemoveAt(Idx);

            Letters[ObjCntr] = aLetter;
        }
    }

    /// <summary>
    /// Index into the set string's space-separated tokens; SetReplacementCards maps it to an ObjSet
    /// slot.
    /// </summary>
    private int PosOfQuestionMark = -1;
    
    /// <summary>
    /// Lets FinalSlide start ShowReplacementCards only once per round; PrepareForRestart re-arms
    /// it.
    /// </summary>
    private bool bShowReplacementCards = true;

    private int TwoQuestionMarks = 1;

    /// <summary>
    /// Chooses the question column at random and removes plus signs from the caller's string.
    /// Splitting happens before the removal, and the comma stays part of a token, so a b, b a+
    /// gives 4 tokens and a a a, b b b+ gives 6. Range(0, count + 1) can return count, which is
    /// clamped to the last position, so the last column is picked twice as often.
    /// </summary>
    private int GetPosOfQuestionMark(ref string SelectedGameType)
    {
        int PosOfQuestionMark = -1;
        string[] wss = SelectedGameType.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        SelectedGameType = SelectedGameType.Replace("+", string.Empty);

        PosOfQuestionMark = Random.Range(0, wss.Length + 1);
        if (PosOfQuestionMark > (wss.Length - 1))
            PosOfQuestionMark = (wss.Length - 1);

        return PosOfQuestionMark;
    }

    #region "Particles"

    /// <summary>
    /// Creates the confetti set 4.5 s after start unless DestroyParticles has already run; the flag
    /// is checked before each step. Only confetti is created, so the balloon and ball lists stay
    /// null.
    /// </summary>
    private IEnumerator AsyncCreateParticles()
    {
        yield return new WaitForSeconds(4.5f);
        if (_isDestroyParticles == true)
            yield break;


	    GameObject mainGO = GameObject.Find("MainSceneObject");
        if (_isDestroyParticles == true)
            yield break;

        _balls = null;
        _baloons = null;
        _confetti = null;
        if (_isDestroyParticles == true)
            yield break;

        _confetti = EngineObjects.ServiceFunctions.CreateParticles(ParticliesKind.Confetti, mainGO);
    }

    /// <summary>
    /// Sets the flag first so a pending AsyncCreateParticles stops, then destroys whatever has been
    /// created so far.
    /// </summary>
    private void DestroyParticles()
    {
        _isDestroyParticles = true;

        if (_balls != null)
        {
            for (int i = 0; i < _balls.Count; i++)
            {
                Destroy(_balls[i]);
            }
        }

        if (_baloons != null)
        {
            for (int i = 0; i < _baloons.Count; i++)
            {
                Destroy(_baloons[i]);
            }
        }

        if (_confetti != null)
        {
            for (int i = 0; i < _confetti.Count; i++)
            {
                Destroy(_confetti[i]);
            }
        }
    }

    /// <summary>
    /// Drops every confetti piece from above the top of the screen to below its bottom over 1 to
    /// 1.5 s, with its position and rotation bouncing, and staggers the starts by 0.01 to 0.05 s.
    /// Requires _confetti, which AsyncCreateParticles sets.
    /// </summary>
    private IEnumerator ShowConfetti()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20.0f;
        float x_shift = -EngineObjects.DeviceObj.WorldScreenRect.width * 0.4f;

        SoundObject.PlaySound("win_confetti", 1.0f, 1.0f, false, false);

        for (int i = 0; i < _confetti.Count; i++)
        {
            GameObject gObj = _confetti[i];
            
            gObj.transform.localScale = Vector3.one * Random.Range(1f, 0.7f);
            
            float Amplitude = Random.Range(15.0f, 30.0f);
            gObj.transform.position = new Vector3(
                x_shift / 3.0f + Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
                DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20.0f,
                ObjectsZ);

            float xFinalShift = Random.Range(-1.0f * x_shift, -3.5f * x_shift);
            Vector3 pos = new Vector3(gObj.transform.position.x,
                DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20.0f, ObjectsZ);

            float Interval = Random.Range(1.0f, 1.5f);

            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval, false);
            
            float nCycles = Random.Range(1.5f, 3.0f);
            float Decrement = Random.Range(0.5f, 1.5f);

            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Position);

            Amplitude = Random.Range(45f, 60f);
            bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Rotation);

            float delay = Random.Range(0.01f, 0.05f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Runs the confetti show; ShowBaloons does the same.
    /// </summary>
    private IEnumerator ShowBalls()
    {
        StartCoroutine(ShowConfetti());
        yield break;
    }

    private IEnumerator ShowBaloons()
    {
        StartCoroutine(ShowConfetti());
        yield break;
    }
    private AudioClip aClip;

    private int showCntr = 0;
    /// <summary>
    /// Rotates through three celebration sounds with showCntr 0, 1 and 2. It returns the clip
    /// length so PositionCheck can wait for it, or 0 when no clip comes back.
    /// </summary>
    private float PlayFinalSound()
    {
        float SoundDelay = 0.0f;

        switch (showCntr)
        {
            case 0:
                {
                    aClip = SoundObject.PlaySound("win_balloon", 0.5f, 1.0f, false, false);
                    StartCoroutine(ShowBaloons());
                    break;
                }
            case 1:
                {
                    aClip = SoundObject.PlaySound("win_confetti", 0.5f, 1.0f, false, false);
                    StartCoroutine(ShowConfetti());
                    break;
                }
            case 2:
                {
                    aClip = SoundObject.PlaySound("win_bubbles", 0.5f, 1.0f, false, false);
                    StartCoroutine(ShowBalls());
                    break;
                }
        }

        showCntr++;
        if (showCntr >= 3)
            showCntr = 0;

        if (aClip != null)
            SoundDelay = aClip.length;

        return SoundDelay;
    }

    #endregion

    #region "Interface reactions"

    /// <summary>
    /// Leaves the game on Escape, GoToPreviousLevel or Rate_App_Close. Every coroutine and movement
    /// is stopped first so no round logic runs during the exit. Depending on the rate-app counters,
    /// it either hands this object to EngineScript.RateThisAppBack or counts a completed play and
    /// goes back at once.
    /// </summary>
    private void InterfaceReactions()
    {
        DestroyParticles();
        ButtonsGroup.LockAllGroups();

        StopAllCoroutines();
		MovingObj.StopAll();

        if (EngineScript.firstStart > 0 || EngineScript.runRateThisApp == EngineScript.counterRateThisApp || EngineScript.runRateThisAppless == EngineScript.counterRateThisApp)
        {
            EngineScript.RateThisAppBack(this);
        }
        else
        {
            EngineScript.counterRateThisApp++;	  // increase the number of successful plays
            StartCoroutine(GoBack());
        }
    }

    public override void StartReturnBack()
    {
        StartCoroutine(GoBack());
    }

    private IEnumerator GoBack()
    {
        StartCoroutine(ReturnBack());
        yield break;
    }

    /// <summary>
    /// Exit sequence: fades the spin sound, removes the particles and waits while a RateThisApp
    /// clone exists. It then starts a rightward scene move, clears the shared effects, switches the
    /// descriptor to the content selector and broadcasts SetNewScene. Finally it records a MiniGame
    /// analytics event with the time since startup and since the game began.
    /// </summary>
    private IEnumerator ReturnBack()
    {
        ButtonsGroup.LockAllGroups();
        SoundObject.FadeSound(RotateSoundInfo, 0.0f, 0.3f);

        yield return new WaitForSeconds(0.35f);

        DestroyParticles();

        yield return new WaitForSeconds(0.1f);

        // Polls every frame so the scene move does not start while the rating window is still
        // open.
        while (GameObject.Find("RateThisApp(Clone)") != null)
            yield return null;

        GameObject sceneMoverObject = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
        SceneMoverObj SceneMover = sceneMoverObject.GetComponent<SceneMoverObj>();

        yield return new WaitForSeconds(0.15f);
        
        SceneMover.Activate();

        float InitialDelay = 0.3f;

        if (EngineScript.Effects != null && EngineScript.Effects.Count > 0)
        {
            foreach (GameObject currElement in EngineScript.Effects)
            {
                Destroy(currElement);
            }
            EngineScript.Effects.Clear();
        }

        yield return new WaitForSeconds(InitialDelay + 0.1f);

        EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
        EngineScript.levelsChangeDirection = false;
        ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);

        Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);

        UnityEngine.Analytics.Analytics.CustomEvent("MiniGame", 
            new Dictionary<string, object>
			{ 
                { "fullName", EngineScript.SceneDescriptor.fullGameName},
				{ "timeSinceStartup", Time.realtimeSinceStartup },
                { "timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame },
			});
    }
	#endregion
}
