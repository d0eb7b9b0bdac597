/*
 * Builds one round of a pattern-completion card puzzle from a pattern string such as "a a b, b a
 * a+". InitializeGame stores the pattern and card count and calls SetGame, which finds the '+'
 * token, strips the marks and textures six work cards from two comma-separated groups: a letter
 * picks Fig_1 to Fig_3 and a '-' mirrors the card. SetReplacementCards then, for a card count of
 * 0, blanks the marked card, moves its picture to a random replace_ card and paints the other two
 * with the remaining figures. Start must run first, since it creates ReplacementCards.
 */
using UnityEngine;
using System.Collections.Generic;
using EngineObjects;
using System;

public class TotalScript : MonoBehaviour 
{
    int SelectedNumOfCards;
    string SelectedGameType;

    GameObject EmptyCard;
    GameObject Basic_Figures;
    GameObject Replace_Cards;

    /// <summary>
    /// Pairs a scene card with flags: bItIsGoodCard marks the correct answer, bInverted a mirrored
    /// picture, and ReferenceObject the work card whose picture it holds.
    /// </summary>
    class CardObject
    {
        public bool bItIsGoodCard;
        public bool bInverted;
        public GameObject aCard;
        public GameObject ReferenceObject;
    };

    /// <summary>
    /// ObjSet and Letters share one index per work card, 0 to 5 in pattern order; Letters keeps the
    /// letter drawn on each.
    /// </summary>
    CardObject[] ObjSet;
    string[] Letters;
    List<string> UnusedElements;

    /// <summary>
    /// Each pattern has two comma-separated groups of three tokens; the letter chooses the figure,
    /// '-' mirrors it and '+' marks the card the player must find.
    /// </summary>
    string[] QuestionSets_6 = { "a a a, b b b+", "a a a+, b b b", "a b c+, a b c",
    "a a a, -a -a -a+", "a a a+, -a -a -a", "a b -b, a b -b+", "a b+ -b, a b -b", "a a b, b a a+",
    "a a b+, b a a",    "a b c, c b a+",    "a b c, c+ b a"
   };
    string[] QuestionSets_4 = { string.Empty };

    /// <summary>
    /// Keyed by replace_ object name, so later rounds reuse the same CardObject for a slot.
    /// </summary>
    Dictionary<string, CardObject> ReplacementCards;

    int MaxNumOfCards = 6;
    int PosOfQuestionMark = -1;
	// Use this for initialization
	void Start () 
    {
        ReplacementCards = new Dictionary<string, CardObject>();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// A count of 0 selects the single-card round, the only case SetReplacementCards builds.
    /// </summary>
    public void InitializeGame(string _SelectedGameType, int _SelectedNumOfCards)
    {
        SelectedNumOfCards = _SelectedNumOfCards;
        SelectedGameType = _SelectedGameType;
        SetGame();
    }

    /// <summary>
    /// Acts only when the token holds aLetter: CurrentFigure becomes Fig_FigNum and the letter is
    /// recorded for slot ObjCntr. A token without the letter leaves CurrentFigure as it was.
    /// </summary>
    void SetCard(string anElement, string aLetter, ref GameObject CurrentFigure, int ObjCntr, ref string[] Letters,int FigNum)
    {
        if (anElement.Contains(aLetter))
        {
            CurrentFigure = EngineUtils.GetChild(Basic_Figures.transform, "Fig_" + FigNum);
            int Pos = UnusedElements.IndexOf(aLetter);
            if (Pos >= 0) // as this element now used, we need to delete it 
            {
                UnusedElements.RemoveAt(Pos);
            }
            Letters[ObjCntr] = aLetter;
        }
    }

    /// <summary>
    /// Splits on spaces only, so tokens keep their commas and the index runs across both groups: "a
    /// a a, b b b+" gives a, a, "a,", b, b, "b+" and returns 5, the ObjSet slot of the last card.
    /// Every pattern needs one '+', since SetReplacementCards indexes Letters with the result; all
    /// '+' marks are also stripped from the caller's string through ref.
    /// </summary>
    int GetPosOfQuestionMark(ref string SelectedGameType)
    {
        int PosOfQuestion = -1;

        string[] separators = { " " };
        string[] Elements = SelectedGameType.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        
        for (int i = 0; i < Elements.Length; ++i)
        {
            string Element = Elements[i];
            if (Element.Contains("+"))
            {
                PosOfQuestion = i;
                break;
            }
        }

        SelectedGameType = SelectedGameType.Replace("+", string.Empty);
        return PosOfQuestion;
    }

    void SetGame()
    {
        PosOfQuestionMark = GetPosOfQuestionMark(ref SelectedGameType);

        char[] separators = {','};
        string[] Sets = SelectedGameType.Split(separators,StringSplitOptions.RemoveEmptyEntries);
        string[] InitialCards = Sets[0].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        // MainSceneObject must exist with children Wrk_Cards, Basic_Figures and Cards, and Cards
        // must contain EmptyCard and Replace_Cards.
        GameObject MainSceneObject = GameObject.Find("MainSceneObject");
        GameObject InitSet = EngineUtils.GetChild(MainSceneObject.transform, "Wrk_Cards");
        Basic_Figures = EngineUtils.GetChild(MainSceneObject.transform, "Basic_Figures");
        GameObject CardSet = EngineUtils.GetChild(MainSceneObject.transform, "Cards");
        EmptyCard = EngineUtils.GetChild(CardSet.transform, "EmptyCard");
        Replace_Cards = EngineUtils.GetChild(CardSet.transform, "Replace_Cards");

        UnusedElements = new List<string>();
        UnusedElements.Add("a");
        UnusedElements.Add("b");
        UnusedElements.Add("c");
        
        GameObject CurrentFigure = null;
        int Shift = 0;
        // Six slots: each group may hold at most three tokens, since the second group starts at
        // slot 3 and wrk_4.
        ObjSet = new CardObject[MaxNumOfCards];
        Letters = new string[MaxNumOfCards];
        int ObjCntr = 0;
        
        for (int i = 0; i <  InitialCards.Length; ++i)
        {
            string anElement = InitialCards[i];
            GameObject anObj = EngineUtils.GetChild(InitSet.transform, "wrk_" + (i + 1 + Shift).ToString());
            ObjSet[ObjCntr] = new CardObject();
            ObjSet[ObjCntr].aCard = anObj;
            SetCard(anElement, "a", ref CurrentFigure, ObjCntr, ref Letters,1);
            SetCard(anElement, "b", ref CurrentFigure, ObjCntr, ref Letters,2);
            SetCard(anElement, "c", ref CurrentFigure, ObjCntr, ref Letters,3);


            ObjCntr++;
          
            // Writing sharedMaterial changes the material shared by every renderer that uses it,
            // not only this card.
            anObj.GetComponent<Renderer>().sharedMaterial.mainTexture = CurrentFigure.GetComponent<Renderer>().sharedMaterial.mainTexture;
            // Reset the scale before the optional mirror so a card flipped in an earlier round
            // does not stay flipped.
            anObj.transform.localScale = Vector3.one;
            if(anElement.Contains("-"))
            {
                Vector3 CurScale = anObj.transform.localScale;
                CurScale.x = -1f;
                anObj.transform.localScale = CurScale;
            }
            anObj.SetActive(true);

        }

        InitialCards = Sets[1].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        // Offset 3 maps the second group to wrk_4 to wrk_6 while ObjCntr continues from 3.
        Shift = 3;
        for (int i = 0; i < InitialCards.Length; ++i)
        {
            string anElement = InitialCards[i];
            GameObject anObj = EngineUtils.GetChild(InitSet.transform, "wrk_" + (i + 1 + Shift).ToString());
            ObjSet[ObjCntr] = new CardObject();
            ObjSet[ObjCntr].aCard = anObj;
            SetCard(anElement, "a", ref CurrentFigure, ObjCntr, ref Letters,1);
            SetCard(anElement, "b", ref CurrentFigure, ObjCntr, ref Letters,2);
            SetCard(anElement, "c", ref CurrentFigure, ObjCntr, ref Letters,3);

            ObjCntr++;

            anObj.GetComponent<Renderer>().sharedMaterial.mainTexture = CurrentFigure.GetComponent<Renderer>().sharedMaterial.mainTexture;
            anObj.transform.localScale = Vector3.one;
            if (anElement.Contains("-"))
            {
                Vector3 CurScale = anObj.transform.localScale;
                CurScale.x = -1f;
                anObj.transform.localScale = CurScale;
            }                
            anObj.SetActive(true);
        }

        SetReplacementCards();
    }

    void SetReplacementCards()
    {
        GameObject CurFigure;

        Dictionary<string, GameObject> LetterDict = new Dictionary<string, GameObject>();
        CurFigure = EngineUtils.GetChild(Basic_Figures.transform, "Fig_1");
        LetterDict.Add("a", CurFigure);

        CurFigure = EngineUtils.GetChild(Basic_Figures.transform, "Fig_2");
        LetterDict.Add("b", CurFigure);

        CurFigure = EngineUtils.GetChild(Basic_Figures.transform, "Fig_3");
        LetterDict.Add("c", CurFigure);

        // Other counts leave the replacement cards untouched.
        if (SelectedNumOfCards == 0) // in simple case one card
        {
            int PosOfQuestion = PosOfQuestionMark;
 
            // Integer Range excludes its upper bound, so Rand is 1, 2 or 3: the replace_ slot that
            // will hold the correct picture.
            int Rand = UnityEngine.Random.Range(1, 4);
            if(Rand > 3) Rand = 3;

            CardObject[] ReplaceCards = new CardObject[2];
            for (int k = 0; k < ReplaceCards.Length; ++k)
            {
                ReplaceCards[k] = new CardObject();
            }
            int ShiftCntr = 0;
            // Collects the two replace_ cards other than slot Rand in order; with Rand 2 they are
            // replace_1 and replace_3.
            for(int i = 1; i <= 3; ++i)
            {
                CurFigure = EngineUtils.GetChild(Replace_Cards.transform, "replace_" + i.ToString());
                if (i != Rand)
                {
                    ReplaceCards[ShiftCntr].bItIsGoodCard = false;
                    ReplaceCards[ShiftCntr].aCard = CurFigure;
                    ++ShiftCntr;
                } 
                else if (ShiftCntr < ReplaceCards.Length) {
                    ReplaceCards[ShiftCntr].bItIsGoodCard = true ;
                }
            }

            string OrigCard = Letters[PosOfQuestion];
            
            SetReplacementCard(PosOfQuestion, Rand);

            ShiftCntr = 0;
            // Each letter other than OrigCard paints the next collected card: if OrigCard is b,
            // the a and c figures go to the two distractors.
            foreach (KeyValuePair<string, GameObject> entry in LetterDict)
            {
                if (entry.Key != OrigCard)
                {
                    CurFigure = ReplaceCards[ShiftCntr].aCard;
                    CurFigure.GetComponent<Renderer>().sharedMaterial.mainTexture = entry.Value.GetComponent<Renderer>().sharedMaterial.mainTexture;
                    ++ShiftCntr;
                    if (ShiftCntr == 2) // 2 random replace cards were created, so other cards are not needed
                    {
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Moves the picture of work card OrigCardNum onto replace_RandNum and records that card as the
    /// correct answer.
    /// </summary>
    void SetReplacementCard(int OrigCardNum, int RandNum)
    {
        string ObjName = "replace_" + RandNum;

        GameObject aCard = EngineUtils.GetChild(Replace_Cards.transform,ObjName);
        CardObject ReplacementObj = null;
        if(!ReplacementCards.ContainsKey(ObjName))
        {
            ReplacementObj = new CardObject();
            ReplacementCards.Add(ObjName, ReplacementObj); 
        }
        else
        {
            ReplacementObj = ReplacementCards[ObjName];
        }
        
        ReplacementObj.aCard = aCard;
        ReplacementObj.bItIsGoodCard = true;

        // Copy the picture before blanking the work card; in the reverse order the replacement
        // would receive the empty-card texture.
        aCard.GetComponent<Renderer>().sharedMaterial.mainTexture = ObjSet[OrigCardNum].aCard.GetComponent<Renderer>().sharedMaterial.mainTexture;
        ObjSet[OrigCardNum].aCard.GetComponent<Renderer>().sharedMaterial.mainTexture = EmptyCard.GetComponent<Renderer>().sharedMaterial.mainTexture;
        // A mirrored work card hands its negative scale to the replacement and is reset itself, so
        // the blank card shows unflipped.
        ReplacementObj.bInverted = (ObjSet[OrigCardNum].aCard.transform.localScale.x < 0f);
        ReplacementObj.ReferenceObject = ObjSet[OrigCardNum].aCard;
        aCard.transform.localScale = Vector3.one;
        if (ReplacementObj.bInverted) {
            aCard.transform.localScale = ReplacementObj.ReferenceObject.transform.localScale;
            ReplacementObj.ReferenceObject.transform.localScale = Vector3.one;
        }
    }


}
