/*
 * Runs a quiz mini-game. It reads a tab-separated question table for the current scene, shows
 * three characters on sliding backing panels, plays a recorded question and reacts to taps. On the
 * first Update the code registers Messenger listeners and starts the init coroutines. When the
 * scene has finished moving, GameBegins leads through StartGame to SelectQuestion, then
 * ProcessQuestion, then ShowPerses, and AskQuestion finally unlocks the buttons. Taps reach
 * ReactionsProcessor, and RightAnswer calls SelectQuestion again, so questions loop until
 * InterfaceReactions leads through GoBack to ReturnBack. The coroutines coordinate through the
 * flags bSTOP, bQuitting, bPlayingRightAnswer and bPlayingWrongAnswer and through PlayedSoundInfo.
 */
using UnityEngine;
using System;
using EngineObjects;
using System.Collections;
using System.Collections.Generic;

public class ButtonReactions_Questions :ButtonReactions
{
    /// <summary>
    /// Number of wrong characters per question. With the one right character this must equal
    /// NumOfObjectsOnScreen (2 + 1 = 3), because ProcessQuestion fills every NewPersSet slot from
    /// RightPers plus WrongPerses[0..Length-2].
    /// </summary>
    const int NumofWrongPerses = 2;
    const int NumOfObjectsOnScreen = 3;

    /// <summary>
    /// One row of the question table. RightPers and the name fields are set only when the row has a
    /// mark in the column named by the sound file prefix. WrongPerses is overwritten by
    /// GetWrongPerses each time the question is chosen.
    /// </summary>
    private class QuestionType
    {
        // path to file containing recording, for example - RP_Q_1
        public string             PathToQuestionSoundFile = string.Empty;   
        
        // Right-Pers - это непосредственно правильный персонаж. на его основе определяется подходящий вопрос и полежит ли новый 
        // сеанс запроса. 
        public ButtonObjParams    RightPers;                                
        
        // RightPersName - используется при отладке только
        public string             RightPersName                     = string.Empty;
        
        // список правильных ответов
        public List<string>       RightPersNames                    = new List<string>();
        
        // считанные из файла имена неправильных вопросов
        public List<string>       WrongPersNames                    = new List<string>();
        
        // сюда записываются имена неправильных персонажей, нужные для конкретного вопроса
        public ButtonObjParams[]  WrongPerses                       = new ButtonObjParams[NumofWrongPerses];
    }


    /// <summary>
    /// Stays false until the first Update runs the one-time setup; InterfaceReactions ignores calls
    /// while it is false.
    /// </summary>
    private bool                       bListenerAdded;
    private float                      PodlozkaHeight;                                                                 // высота и ширина подложек
    
    private Vector3                    OrigPos;                                                                        // переменные для проверки оригинального
    private Vector3                    OrigScale;                                                                      // скейлинга и позиции желтыхкнопок
    private Vector3                    NewPos;                                                                         // переменные для формирования новой позиции желтых кнопок
    private float                      Interval_MovingOnDesc         = 0.5f;                                           // интервал перемещения подложки на описания
    
    /// <summary>
    /// Filled by HideCharacters with the centre of each on-screen slot; ShowPerses slides panel i
    /// to ObjectsPositions[i].
    /// </summary>
    private Vector3[]                  ObjectsPositions              = new Vector3[NumOfObjectsOnScreen];              // заранее вычисленные позиции персонажей со вложенными подложками
    private ButtonObjParams            LocalBtnObj;
    private AudioClip                  aClip;
    
    private QuestionType               SelectedQuestion;                                                               // текущий выбранный вопрос
    /// <summary>
    /// Cleared by the string overload of SelectQuestion; reassigned whenever a question, praise or
    /// wrong-answer clip starts, so it always refers to the most recent of these.
    /// </summary>
    private SoundObject.SoundInfo      PlayedSoundInfo;                                                                // "сейчас играющий" объект. необходим для корректной работы при начиии
                                                                                                                       // правильного или неправильного ответа
    
    private int                        FixedObjectsCntr              = 0;                                              // не используется - 
                                                                                                                       // FixedObjectsCntr и TotalNumOfObjects
    private int                        MaxNumOfObjectsOnBottomDesc   = 6;                                              // применяется при расчете нижнгего окна с описанием
    private int                        MaxNumOfObjectsOnRightDesc    = 3;                                              // правого окна с описанием
    private int                        TotalNumOfObjects             = 0;
    
    private EngineObjects.ButtonObjParams[]            ObjectsOnDesc;
    
    private Vector3                    ScreenRightCorner;
    private Vector3                    ScreenLeftCorner;

    private float                      HidingInterval                = 0.3f;   

    private List<QuestionType>         Questions                     = new List<QuestionType>();                     // сюда записываются считанные из таблицы вопросы
    /// <summary>
    /// Keyed by the button object's name, so ReadQuestionTable can turn table column names into
    /// buttons with Perses[name].
    /// </summary>
    private Dictionary<string,ButtonObjParams>  Perses               = new Dictionary<string,ButtonObjParams>();      // в этот список заносятся объекты на сцене, интересующие нас
    
    private List<ButtonObjParams>      SelectedPerses                = new List<ButtonObjParams>();                  // SelectedPerses - предвариетльный список выбранных персонажей 
    private List<ButtonObjParams>      PersesInScene                 = new List<ButtonObjParams>();                  // список персонажей на сцене
    private ButtonsGroup               PersonsBtnGrp;                                                                // группа всех возможных персонажей
    
    /// <summary>
    /// ProcessQuestion copies NewPersSet here before refilling it, so ShowPerses can move the
    /// previous three characters off screen. Before the first question every slot is null and is
    /// skipped.
    /// </summary>
    private ButtonObjParams[]          PrevPersSet                   = new ButtonObjParams[NumOfObjectsOnScreen];      // сет персонажей для следующих двух вопросов.
    private ButtonObjParams[]          NewPersSet                    = new ButtonObjParams[NumOfObjectsOnScreen];      // сет персонажей для следующих двух вопросов.

    /// <summary>
    /// Three backing panels created once in AsyncInitGame and reused for every question; while on
    /// screen each carries its character as a child.
    /// </summary>
    private GameObject[]               Podlozki                      = new GameObject[NumOfObjectsOnScreen];
    private List<QuestionType>         wQuestions                    = new List<QuestionType>();                     // список необговоренных вопросов, при обнулении перезаполняется
    
    private string[]                   ReactionsForRightAnswer;
    private string[]                   ReactionsForWrongAnswer;
    
    private GameObject                 QM;                                                                           // игровой объект, вопросительный знак
    private bool                       bPlayingRightAnswer           = false;                                        // соответственно - идет проигрывание этих событий или нет
    private bool                       bPlayingWrongAnswer           = false;
    
    /// <summary>
    /// Incremented on every right answer and reset to 0 as soon as it reaches 1, so a celebration
    /// plays after each right answer.
    /// </summary>
    private int                        RightAnswerCntr               = 0;                                            // счетчик правильного ответа. чтобы циклить его назад
    private float                      MinDistToFinalPos             = 80f;                                          // минимальное растояние от конечной точки. при достижении
                                              // считать, что объект достиг конечной точки.чтобы не применять точные сравнения
    
    private GameObject                 DummyAtCenter;
    /// <summary>
    /// The three particle lists stay null until AsyncCreateParticles creates them 4 s after setup;
    /// the Show* coroutines animate them and DestroyParticles removes them.
    /// </summary>
    private List<GameObject>           _baloons;
    private List<GameObject>           _balls;
    private List<GameObject>           _confetti;

    /// <summary>
    /// Set by DestroyParticles; AsyncCreateParticles checks it before each creation step so no
    /// particles appear after teardown has begun.
    /// </summary>
    private bool _isDestroyParticles;


    /// <summary>
    /// Spreads scene setup over several frames. The order matters: ReadQuestionTable fills
    /// PersesInScene through GetListOfPersesInScene, and HideCharacters needs both that list and
    /// the panels, because it reads Podlozki[0] for its height.
    /// </summary>
    private IEnumerator AsyncInitGame()
    {
        var MainObj = GameObject.Find("MainSceneObject");
        var Bckg = EngineUtils.GetChild(MainObj.transform,"bg_questions");
        Bckg.GetComponent<Renderer>().enabled = true;
        yield return null;
        var ws = EngineScript.CurrentSceneName;
        // With no scene name the "DVOR" table is used; ReadQuestionTable keeps only the part
        // before the first underscore.
        if (string.IsNullOrEmpty(ws))
        {
            ws = "DVOR";
        }
        ReadQuestionTable(ws);
        yield return null;
        var tex = Resources.Load<Texture>("Scenes/All_Images/big_white");
        yield return null;
        for (int i=0; i<NumOfObjectsOnScreen; i++)
        {
            // Each panel is built from the same white texture with a 1200x1113 size and scaled by
            // 0.538.
            Podlozki[i] = ButtonObj.CreateObjectFromTexture("Podl_"+i, tex, new Vector2(1200, 1113));
            Podlozki[i].transform.localScale = Vector3.one*0.538f;
            var pos = ScreenRightCorner;
            // Parks the panel beyond the screen width plus its own width plus 100 units, so it
            // starts out of view until ShowPerses slides it in.
            pos.x = DeviceObj.WorldScreenRect.size.x + Podlozki[i].GetComponent<Renderer>().bounds.size.x + 100;
            Podlozki[i].transform.position = pos;
        }
        
        HideCharacters();
        yield return null;
        
        

        QM = GameObject.Find("QuestionMark");
        GameObject SettingsBtn = GameObject.Find("Settings");

        // GameObject.Find only returns active objects, so the Settings button is also searched for
        // as a child of MainSceneObject.
        if (SettingsBtn == null)
        {
            SettingsBtn = EngineUtils.GetChild(MainObj.transform, "Settings");
        }

        // The question mark sits 45 units left of the Settings button and 10% of the screen height
        // above the bottom edge.
        NewPos = SettingsBtn.transform.position;
        NewPos.x -= 45f;
        NewPos.y = DeviceObj.WorldScreenRect.yMin + 0.1f * DeviceObj.WorldScreenRect.height;
        QM.transform.position = NewPos;
    }
    
    /// <summary>
    /// After a 4 s wait, creates balls, balloons and confetti on successive frames, checking the
    /// stop flag before each step.
    /// </summary>
    private IEnumerator AsyncCreateParticles()
    {
        yield return new WaitForSeconds(4);

        if(_isDestroyParticles) yield break;

        GameObject mainGO = GameObject.Find("MainSceneObject");

        _balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls,mainGO);

        yield return null;

        if (_isDestroyParticles) yield break;

        _baloons = ServiceFunctions.CreateParticles(ParticliesKind.Baloons, mainGO);

        yield return null;

        if (_isDestroyParticles) yield break;

        _confetti = ServiceFunctions.CreateParticles(ParticliesKind.Confetti, mainGO);
    }

    /// <summary>
    /// Raising the flag first also stops a pending AsyncCreateParticles. The lists that already
    /// exist are then destroyed element by element.
    /// </summary>
    private void DestroyParticles()
    {
        _isDestroyParticles = true;

        if (_balls != null)
            for (int a = 0; a < _balls.Count; a++)
                Destroy(_balls[a]);

        if (_baloons != null)
            for (int b = 0; b < _baloons.Count; b++)
                Destroy(_baloons[b]);

        if (_confetti != null)
            for (int c = 0; c < _confetti.Count; c++)
                Destroy(_confetti[c]);
    }

    #region start area

    /// <summary>
    /// ReactionsProcessor ignores every click until AskQuestion sets this after the first question
    /// has been played.
    /// </summary>
    bool bNotFirstRun=false;

    /// <summary>
    /// The first frame performs the one-time setup. Later frames only watch for Escape, once
    /// UnlockUI has enabled it 2.5 s after setup.
    /// </summary>
    void Update()
    {
        
        if (!bListenerAdded)
        {
            CameraObj.camera.backgroundColor = Color.white;
            bQuitting = false;
            bNotFirstRun = false;
            // All groups stay locked during the scene transition; GameBegins unlocks them when
            // SceneMovementFinished arrives.
            ButtonsGroup.LockAllGroups();
            bListenerAdded = true;
            // These listeners are removed in ReturnBack and again, if still present, in OnDestroy.
            Messenger.AddListener<ButtonObjParams>  ("ButtonClicked",          ReactionsProcessor);
            Messenger.AddListener                   ("GoToPreviousLevel",   InterfaceReactions);
            Messenger.AddListener                   ("SceneMovementFinished", GameBegins);
            Messenger.AddListener                   ("Rate_App_Close", InterfaceReactions);
            StartCoroutine(AsyncCreateParticles());
            StartCoroutine(AsyncInitGame());
            StartCoroutine(UnlockUI());
        }
        else if ((_unlockEsc) && (Input.GetKeyDown(KeyCode.Escape)))
        {
            // Escape is ignored while every group is locked or a UI view is open, which covers
            // transitions and answer animations.
            if (ButtonsGroup.bAllLocked || AppState.instance.IsShowUIView)
                return;

            // Resets input so the same Escape press is not handled again in this frame before
            // leaving.
            Input.ResetInputAxes();
            ButtonReactions_Menu_Start.isEscPressed = true;
            InterfaceReactions();
            return;
        }
    }

    private bool _unlockEsc;
    /// <summary>
    /// Escape does nothing for the first 2.5 s after setup.
    /// </summary>
    private IEnumerator UnlockUI()
    {
        yield return new WaitForSeconds(2.5f);
        _unlockEsc = true;
    }

    #endregion start area
    
    /// <summary>
    /// метод вызывается в конце сдвига сцены
    /// </summary>
    void GameBegins ()
    {
        // Unlocks everything and then relocks the play and Special groups; the character buttons
        // are unlocked later by AskQuestion.
        ButtonsGroup.UnlockAllGroups();
        ButtonsGroup.LockAll (ButtonGroupType.PlayButton);
        ButtonsGroup.LockAll (ButtonGroupType.Special);
        StartCoroutine (DelayedStart());
    }

    /// <summary>
    /// Set by InterfaceReactions; DelayedStart and AskQuestion check it so no question starts or
    /// unlocks after an exit was requested.
    /// </summary>
    bool bSTOP = false;
    IEnumerator DelayedStart ()
    {
        yield return new WaitForSeconds(0.1f);
        if (!bSTOP)
            StartGame();
    }
    
        #region exit
    
    /// <summary>
    /// Handles back and Escape, and is also bound to Rate_App_Close. It stops all coroutines and
    /// movements first. If it is a first start, or the counter equals either rate threshold, it
    /// hands off to RateThisAppBack and returns. Otherwise it increments the counter and leaves.
    /// Example: counter 2 and runRateThisApp 3 give counter 3 and GoBack; the next exit hits the
    /// threshold and shows the rate dialog.
    /// </summary>
    void InterfaceReactions ()
    {
        if(!bListenerAdded) return;
        bSTOP = true;
        ButtonsGroup.LockAllGroups();
        StopAllCoroutines();
        MovingObj.StopAll();
        if(EngineScript.firstStart > 0) {
            EngineScript.RateThisAppBack(this);
            return;
        }
        if(EngineScript.runRateThisApp == EngineScript.counterRateThisApp ||
            EngineScript.runRateThisAppless == EngineScript.counterRateThisApp) {
            EngineScript.RateThisAppBack(this);
            return;
        } else {
            EngineScript.counterRateThisApp++;
        }
        
        StartCoroutine (GoBack());
    }
    
    /// <summary>
    /// Override entry point that starts the same GoBack sequence without the rate-app checks.
    /// </summary>
    public override void StartReturnBack()
    {
        StartCoroutine(GoBack());
    }

    /// <summary>
    /// Removes the PERSY object if present, then hands over to ReturnBack.
    /// </summary>
    IEnumerator GoBack ()
    {
        var goHP = GameObject.Find("PERSY");
        if (goHP != null)
        {
            Destroy(goHP);
        }
        StartCoroutine (ReturnBack());
        yield break;
    }
    
    private bool bQuitting = false;
    /// <summary>
    /// Leaves the game in a fixed order. It waits 0.35 s, destroys the particles, then waits until
    /// no RateThisApp clone remains. Next it creates and activates a scene mover moving right, sets
    /// bQuitting so ShowPerses does not ask again, fades the current sound and destroys the
    /// effects. Finally it removes the listeners, switches to the content selector and logs an
    /// analytics event.
    /// </summary>
    IEnumerator ReturnBack ()
    {
        ButtonsGroup.LockAllGroups();
        yield return new WaitForSeconds(0.35f);

        DestroyParticles();
        // WaitWhile re-evaluates the condition every frame until the dialog object is gone.
        yield return new WaitWhile(() => GameObject.Find("RateThisApp(Clone)") != null);

        var moverObj = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
        var sceneMover = moverObj.GetComponent<SceneMoverObj>();

        yield return new WaitForSeconds(EngineConfig.timeWaitingReturnBack);

        sceneMover.Activate();

        bQuitting = true;
        var fadeInterval = 0.3f;
        
        if (PlayedSoundInfo != null)
            SoundObject.FadeSound(PlayedSoundInfo, 0f, fadeInterval);
        
        if (EngineScript.Effects != null && EngineScript.Effects.Count > 0)
        {
            foreach (GameObject effect in EngineScript.Effects)
            {
                Destroy(effect);
            }
            EngineScript.Effects.Clear();
        }

        // Waits 0.1 s longer than the fade so the sound has faded before the scene changes.
        yield return new WaitForSeconds(fadeInterval+0.1f);
        Messenger.RemoveListener<ButtonObjParams>  ("ButtonClicked",          ReactionsProcessor);
        Messenger.RemoveListener                   ("GoToPreviousLevel",   InterfaceReactions);
        Messenger.RemoveListener                   ("SceneMovementFinished", GameBegins);
        EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
        EngineScript.levelsChangeDirection = false;
    ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);
        Messenger.Broadcast<string,bool> ("SetNewScene","Select_Content",false);

        string nameEvent = "MiniGame";
        var customParam = new Dictionary<string, object>();

        customParam.Add("fullName", EngineScript.SceneDescriptor.fullGameName);
        customParam.Add("timeSinceStartup", Time.realtimeSinceStartup);
        // Game duration, measured from the time stored in the scene descriptor at game start.
        customParam.Add("timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame);

     UnityEngine.Analytics.Analytics.CustomEvent(nameEvent, customParam);
    } 
    
    /// <summary>
    /// Destroys the three panels. Each listener removal runs only when its event still has an entry
    /// in Messenger.eventTable, since ReturnBack may already have removed three of them.
    /// </summary>
    void OnDestroy ()
    {
        for (int i=0;i<NumOfObjectsOnScreen;i++)
        {
            Destroy(Podlozki[i]);
        }
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
        {
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        }
        
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
        {
            Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
        }

        if (Messenger.eventTable.ContainsKey("SceneMovementFinished"))
        {
            Messenger.RemoveListener("SceneMovementFinished", GameBegins);
        }

        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
        {
            Messenger.RemoveListener("Rate_App_Close", InterfaceReactions);
        }
    }
    
    #endregion

    #region main code

    /// <summary>
    /// Turns on the renderer of every direct child whose lowercased name contains "_copy"; other
    /// children are untouched.
    /// </summary>
    void ShowShadows(Transform Pers)
    {
        string wName = string.Empty;
        foreach (Transform t in Pers)
        {
            wName = t.name.ToLower();
            if (wName.Contains("_copy"))
            {
                t.GetComponent<Renderer>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Computes the screen corners and the three slot centres, then parks every character off the
    /// right edge. Each character is scaled to the panel height, then rescaled to 0.8 of it, and
    /// given equal movement bounds. Its child renderers are hidden. Finally the renderers of the
    /// Special group buttons are shown.
    /// </summary>
    void HideCharacters ()
    {
        ScreenRightCorner = new Vector3 (DeviceObj.WorldScreenRect.xMax, DeviceObj.WorldScreenRect.yMax, 0f);
        ScreenLeftCorner = new Vector3 (DeviceObj.WorldScreenRect.xMin, DeviceObj.WorldScreenRect.yMin, 0f);
        var tmpVect = CameraObj.camera.ScreenToWorldPoint(new Vector3(0,0,0));
        Vector3 ScreenSize = ScreenRightCorner - ScreenLeftCorner;
        // Splits the usable width into three slots. Example: a width of 1020 gives MinLeftShift
        // 333.3 and Step 166.7, so the centres lie 166.7, 500 and 833.3 units right of the left
        // edge.
        float MinLeftShift = (ScreenSize.x - 20)/NumOfObjectsOnScreen;
        float Step = MinLeftShift/2f;
        float MaxPodlozkaWidth = 0f;
        
        var imageHeight = Podlozki[0].GetComponent<Renderer>().bounds.size.y;
        PodlozkaHeight = imageHeight;

        float Scale = 0f;

        for (int i=0;i<PersesInScene.Count;i++)
        {
            // y is the vertical middle of the screen; z is one heap step below
            // zStackManager.Min_zHeap.
            var pos = new Vector3(ScreenLeftCorner.x + Step + MinLeftShift*i, ScreenRightCorner.y - ScreenSize.y/2, zStackManager.Min_zHeap - zStackManager.Heap_zStep);
            // Only the first three characters define slots; the rest reuse the same formula but
            // are only parked off screen.
            if (i<NumOfObjectsOnScreen) 
                ObjectsPositions[i] = pos;  // запоминаем позиции
            
            var newPos = ScreenRightCorner;
            newPos.x += PersesInScene[i].gObj.GetComponent<Renderer>().bounds.size.x + 100;
            newPos.y = pos.y;
            newPos.z = pos.z;
            
            PersesInScene[i].gObj.transform.position = newPos;
            PersesInScene[i].gObj.GetComponent<Renderer>().enabled = true;

            var mf = PersesInScene[i].gObj.GetComponent<MeshFilter>();
            var m = mf.sharedMesh.bounds;
            float wScale = Mathf.Max(m.size.x, m.size.y);
            
            // Fits the larger mesh side to the panel height. Example: a panel 600 high and a mesh
            // side of 1000 give 0.6 here, and 0.48 in the second pass.
            Scale = PodlozkaHeight / wScale;
            PersesInScene[i].gObj.transform.localScale = new Vector3(Scale, Scale, 1f);

            MaxPodlozkaWidth += PersesInScene[i].gObj.GetComponent<Renderer>().sharedMaterial.mainTexture.height*Scale;

            // Child renderers such as the "_copy" ones start hidden; ShowShadows can re-enable
            // them.
            foreach (Transform t in PersesInScene[i].gObj.transform)
            {
                t.GetComponent<Renderer>().enabled = false;
            }
        }

        MaxPodlozkaWidth = MaxPodlozkaWidth/PersesInScene.Count;
        
        // All four movement limits get the same value, 0.6 times the panel height; for example 360
        // for a panel 600 high.
        float minShift = PodlozkaHeight*1.2f/2f;
        for (int i=0;i<PersesInScene.Count;i++)
        {
            var aGO = PersesInScene[i].gObj;
            var mf = aGO.GetComponent<MeshFilter>();
            var m = mf.sharedMesh.bounds;
            float wScale = Mathf.Max(m.size.x, m.size.y);
            
            Scale = PodlozkaHeight*0.8f / wScale;
            aGO.transform.localScale = new Vector3(Scale, Scale, 1f);
            
            var aB = PersesInScene[i];
            var pos = aGO.transform.position;
            
            aB.MaxX = minShift;
            aB.MinX = minShift;
            aB.MaxY = minShift;
            aB.MinY = minShift;
            aB.bForceToUseRectangle = true;
            aB.bButtonCanMove = true;
        }

        var t_grp = ButtonsGroup.GroupsList[ButtonGroupType.Special];
        foreach (var xx in t_grp.ButtonsInGroup)
        {
            xx.gObj.GetComponent<Renderer>().enabled = true;
        }
    }

    void StartGame()
    {
        SelectQuestion();
    }
    

    /// <summary>
    /// Finds the first button group that contains a button named NameOfFirstPers and adopts it as
    /// the character group. The group is locked, and every one of its buttons is added to
    /// PersesInScene and to Perses.
    /// </summary>
    void GetListOfPersesInScene(string NameOfFirstPers)
    {
        // ищем на сцене персонажей. 
        ButtonsGroup t_grp = null;
        bool bFound = false;
        foreach (var gr in ButtonsGroup.GroupsList)
        {
            t_grp = gr.Value;
            bFound = false;
            if (t_grp==null) continue;
            if (t_grp.ButtonsInGroup == null) continue;
            for (int i=0; i<t_grp.ButtonsInGroup.Count; i++)
            {
                if (t_grp.ButtonsInGroup[i].gObj == null) continue;
                if (t_grp.ButtonsInGroup[i].gObj.name == NameOfFirstPers)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound) break;
        }
        
        PersonsBtnGrp = t_grp;
        // сразу блокируем кнопки
        ButtonsGroup.LockAll(PersonsBtnGrp.GroupType);
        for (int i=0; i<t_grp.ButtonsInGroup.Count; i++)
        {
            var go = t_grp.ButtonsInGroup[i];
            PersesInScene.Add(go);
            // Dictionary.Add throws on a repeated key, so button object names in this group must
            // be unique.
            Perses.Add(go.gObj.name,go);
        }
    }
    
    /// <summary>
    /// Refills the working list from the full list of questions read from the table.
    /// </summary>
    void RestoreQuestionsList()
    {
        wQuestions.Clear();
        for (int i=0; i<Questions.Count; i++)
        {
            wQuestions.Add(Questions[i]);
        }
    }
    
    /// <summary>
    /// Draws a random question from wQuestions and removes it, so each question is asked once per
    /// round. The list is refilled when it empties. Example with three questions: after the third
    /// draw the count reaches 0 and all three return. wQuestions must hold at least one question.
    /// </summary>
    void SelectQuestion()
    {
        SelectedQuestion = null;
        var array = wQuestions.ToArray();

        // The integer overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Length-1.
        int QuestionIdx = UnityEngine.Random.Range(0,array.Length);
        SelectedQuestion = array[QuestionIdx];
        wQuestions.RemoveAt(QuestionIdx);
        if (wQuestions.Count == 0)
        {
            RestoreQuestionsList();
        }
        
        GetWrongPerses(SelectedQuestion);
        ProcessQuestion(SelectedQuestion);
    }
    
    /// <summary>
    /// Plays the selected question, waits for the clip plus 0.2 s, then unlocks the characters and
    /// the Special group and enables click handling. The bSTOP checks between steps end the
    /// coroutine once an exit has started.
    /// </summary>
    IEnumerator AskQuestion ()
    {
        if (bSTOP ) yield break;
            PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo ("ObjectsInfo/"+SelectedQuestion.PathToQuestionSoundFile,1f,1f,false,false); 
        if (bSTOP) yield break;
        if (PlayedSoundInfo != null && PlayedSoundInfo.clip != null)
            if (!bSTOP) yield return new WaitForSeconds (PlayedSoundInfo.clip.length+0.2f);
        
        if (bSTOP) yield break;
        ButtonsGroup.UnlockAllGroups();
        ButtonsGroup.UnlockAll (PersonsBtnGrp.GroupType);
        ButtonsGroup.UnlockAll (ButtonGroupType.Special);
        bNotFirstRun = true;
    }

    #endregion

    #region specialwork

    /// <summary>
    /// расставляет правильного и неправильных персонажей в случайном порядке
    /// </summary>
    void ProcessQuestion (QuestionType Question)
    {
        // The integer Random.Range excludes the array length, so idx is already between 0 and 2.
        int idx = UnityEngine.Random.Range(0,NewPersSet.Length);
        if (idx == NewPersSet.Length)
            idx = NewPersSet.Length-1;
        for (int i=0; i<NewPersSet.Length; i++)
        {
            PrevPersSet[i] = NewPersSet[i];
        }
        // The right character goes to slot idx and the wrong ones fill the following slots with
        // wrap-around. Example: idx 2 puts RightPers in slot 2, WrongPerses[0] in slot 0 and
        // WrongPerses[1] in slot 1.
        NewPersSet[idx] = Question.RightPers;
        for (int i=0; i<NewPersSet.Length-1;i++)
        {
            idx = (idx + 1) % NewPersSet.Length;
            NewPersSet[idx] = Question.WrongPerses[i];
        }
        
        StartCoroutine(ShowPerses());
    }
    
    /// <summary>
    /// перемещение персонажей и подложек
    /// </summary>
    IEnumerator ShowPerses ()
    {
        float Interval = 0.5f;
        // сразу блокируем кнопки персонажей
        ButtonsGroup.LockAll(PersonsBtnGrp.GroupType);
        ButtonsGroup.LockAll (ButtonGroupType.Special);

        // в том порядке, как они были подготовлены. сначала работаем с первыми тремя. потом со вторыми тремя.
        for (int i=0; i<PrevPersSet.Length; i++)
        {
            if (PrevPersSet[i] != null)
            {
                Vector3                 pos  = PrevPersSet[i].gObj.transform.position;
                pos.x = ScreenLeftCorner.x-PrevPersSet[i].gObj.GetComponent<Renderer>().bounds.size.x - 100; 
                PrevPersSet[i].gObj.transform.position = pos;
                AlphaObj.SetAlpha(PrevPersSet[i].gObj,1f,false);
            }
        }
        // A 0.3 s pause between clearing the old set and preparing the new one.
        yield return new WaitForSeconds(Interval-0.2f);
        
        for (int i=0; i<NewPersSet.Length;i++)
        {
            var                     pos  = ScreenRightCorner;
            pos.x +=  Podlozki[i].GetComponent<Renderer>().bounds.size.x + 100; 
            pos.y = ObjectsPositions[i].y;
            pos.z = ObjectsPositions[i].z;
            
            var MainObj = GameObject.Find("MainSceneObject");
            
            // Moves any character still attached to this panel under MainSceneObject, so the old
            // character does not travel with the panel.
            foreach(Transform child in Podlozki[i].transform)
            {
                child.parent = MainObj.transform;
            }
            
            Podlozki[i].transform.position = pos;
            AlphaObj.SetAlpha(Podlozki[i],1f,false);
            AlphaObj.SetAlpha(NewPersSet[i].gObj,1f,false);

            NewPersSet[i].gObj.transform.parent = Podlozki[i].transform;
            // The character sits slightly right of the panel centre (3% of the panel height) and
            // 10 units in front of it on z.
            NewPersSet[i].gObj.transform.localPosition = new Vector3(0.03f*PodlozkaHeight,0,-10);
        }
        
        for (int i=0; i<NewPersSet.Length; i++)
        {
            // создаем конечный объект и запускаем движение
            MovingObj.CreateMovingObject(Podlozki[i],ObjectsPositions[i],false,true,0.7f,false);
            // Staggers the panels so each starts sliding 0.5 s after the previous one.
            yield return new WaitForSeconds(Interval);
        }
        
        yield return new WaitForSeconds(Interval);
        
        if (!bQuitting)
            StartCoroutine(AskQuestion());
    }
    
    #endregion

    #region read,parse

    /// <summary>
    /// начитывает таблицу вопросов и ответов, заполняет глобальный список вопросов в QuestionsLst. так же в нем 
    /// формируется уже список неправильных ответов. остается только выбрать два объекта из него
    /// </summary>
    /// <param name="SetName"></param>
    void ReadQuestionTable (string SetName)
    {
        // For example "DVOR_2" becomes "DVOR", which loads Scenes/Questions/Questions_DVOR.
        SetName = SetName.Split("_".ToCharArray())[0];
       
        var text = EngineUtils.LoadText ("Scenes/Questions/Questions_"+SetName,EngineUtils.LoadingMethod.FromResources,".txt");
        // RemoveEmptyEntries drops blank lines; the cells are split without it, so empty cells
        // keep their column positions.
        var rows = text.Split ("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        var PersesNames = rows[0].Trim(" \r".ToCharArray()).Split("\t".ToCharArray());
        
        // только найдя все возможные варианты ответов, считанные из таблицы, мы сможем начать формировать список
        // вопросов
        GetListOfPersesInScene (PersesNames[1]);
        
        // собираем информацию о вопросах из считанной таблицы. их имени (файл записанного вопроса), что является правильным ответом
        // и какие - не
        for (int i=1;i<rows.Length;i++)
        {
            var Question = new QuestionType();
            var wrd = rows[i].Split("\t".ToCharArray());
            // Rows whose first cell is empty are skipped.
            if (wrd[0] == string.Empty) continue;
            Question.PathToQuestionSoundFile = wrd[0];
            var RightPersNames = wrd[0].Split("_".ToCharArray())[0].Trim();
            for (int iW = 1; iW < wrd.Length; iW++)
            {
                string Is = wrd[iW].Trim();
                string PersName = string.Empty;
                if (Is != string.Empty)
                {
                    PersName = PersesNames[iW];
                    if (PersName == RightPersNames)
                    {
                        // Perses[name] throws if the table names a character that has no button in
                        // the group.
                        Question.RightPers = Perses[PersName];
                        Question.RightPersNames.Add(PersName);
                        Question.RightPersName = PersName;
                        Questions.Add(Question);
                        wQuestions.Add(Question);   // заполняем List с "сырыми" вопросами. при надобности заполним его снова
                    }
                }
                else
                {
                    Question.WrongPersNames.Add(PersesNames[iW]);
                }
            }
        }
    }

    /// <summary>
    /// Copies the wrong names, picks one at random and removes it, then picks a second from the
    /// rest, so the two picks are different entries. The question needs at least two wrong names.
    /// </summary>
    void GetWrongPerses (QuestionType Question)
    {
        List<string> wQuestionList = new List<string>();
        string PersName = string.Empty;
        foreach (var x in Question.WrongPersNames)
        {
            wQuestionList.Add(x);
        }
 
        int TblNum = UnityEngine.Random.Range(0, wQuestionList.Count-1);
        Question.WrongPerses[0] = Perses[wQuestionList[TblNum]];
        wQuestionList.RemoveAt(TblNum);
        TblNum = UnityEngine.Random.Range(0, wQuestionList.Count-1);
        Question.WrongPerses[1] = Perses[wQuestionList[TblNum]];
    }
    
    /// <summary>
    /// возвращает путь к существующему звуковому файлу вопроса для объекта
    /// </summary>
    /// <returns>The question.</returns>
    /// <param name="btnObj">Button object.</param>
    string SelectQuestion (ButtonObjParams btnObj)
    {
        PlayedSoundInfo = null;
        bool bSoundExists = false;
        int MaxCntr = 4;
        int cntr = 1;
        string PathToFile = string.Empty;
        
        while (cntr<MaxCntr && !bSoundExists)
        {
            cntr++;
            if (cntr > MaxCntr)
                cntr = 1;
            PathToFile = "ObjectsInfo/"+btnObj.gObj.name+"_Q_"+cntr;
            bSoundExists = SoundObject.bSoundExists (PathToFile);
        }
        return (PathToFile);
    }
    #endregion

    #region reactions

    /// <summary>
    /// блокирует кнопку вопроса и кнопки персонажей на время delay
    /// </summary>
    /// <param name="delay">Delay.</param>
    IEnumerator LockQuestionMarkButton (float delay)
    {
        QM.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load<Texture> ("Scenes/All_Images/question_pasive");
        yield return new WaitForSeconds(delay);
        QM.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load<Texture> ("Scenes/All_Images/question_active");
        ButtonsGroup.UnlockAll (ButtonGroupType.Special);
        ButtonsGroup.UnlockAll (PersonsBtnGrp.GroupType);
    }
    
    /// <summary>
    /// основной метод вызывается на любое нажатие кнопки
    /// </summary>
    void ReactionsProcessor (ButtonObjParams btnObj)
    {
        if (!bNotFirstRun)  // блокируем возможную обратную связь с системой и выходим
            return;
        // Replaying the question is allowed only while no answer animation runs. Everything is
        // locked for the clip length plus 0.3 s.
        if (btnObj.gObj.name == "QuestionMark" && !bPlayingWrongAnswer && !bPlayingRightAnswer)
        {
            ButtonsGroup.LockAll (ButtonGroupType.Special);
            ButtonsGroup.LockAll (PersonsBtnGrp.GroupType);
            PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo ("ObjectsInfo/"+SelectedQuestion.PathToQuestionSoundFile,1f,1f,false,false);
            StartCoroutine (LockQuestionMarkButton(PlayedSoundInfo.clip.length+0.3f));
        }
        else if (btnObj.gObj.name == SelectedQuestion.RightPersName)
        {
            StartCoroutine (RightAnswer(btnObj));
            if (!bPlayingRightAnswer)
                StartCoroutine (RightAnswer(btnObj));

        }
        else if (btnObj.gObj.name.ToLower() != "home" && !bPlayingWrongAnswer && !bPlayingRightAnswer)
        {
            StartCoroutine (WrongAnswer(btnObj));
        }
        return;
    }
        
    /// <summary>
    /// выводит звезды через delay. Непосредственный вывод звезд -
    /// в обработчике команды ShowEffect.
    /// </summary>
    IEnumerator DelayedStars (float delay)
    {   
        yield return new WaitForSeconds (delay);
        Messenger.Broadcast <GameObject,EffectsObj.EffectType,EffectsObj.StarSize> ("ShowEffect",SelectedQuestion.RightPers.gObj,EffectsObj.EffectType.Stars,EffectsObj.StarSize.Medium);
    }
    
    /// <summary>
    /// Rotates the celebration on each right answer: 0 balloons, 1 confetti, 2 balls, then back to
    /// 0.
    /// </summary>
    private int showCntr = 0;
    
    /// <summary>
    /// Each confetti piece gets a random scale between 0.7 and 1 and starts just above the top edge
    /// at a random x, shifted left by 0.4/3 of the screen width. It falls below the bottom edge in
    /// 1 to 1.5 s while bouncing in position and rotation. The next piece starts 0.01 to 0.05 s
    /// later.
    /// </summary>
    IEnumerator ShowConfetti()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20f;
        
        float x_shift = -DeviceObj.WorldScreenRect.width*0.4f;
            var aClip = SoundObject.PlaySound ("win_confetti",1f,1f,false,false);
        
        
        for (int i=0; i<_confetti.Count; i++)
        {
            var gObj = _confetti[i];
            gObj.transform.localScale = Vector3.one*UnityEngine.Random.Range(1f,0.7f);
            
            float Amplitude = UnityEngine.Random.Range(15f,30f);
            gObj.transform.position = new Vector3(x_shift/3f+UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin+gObj.GetComponent<Renderer>().bounds.extents.x,DeviceObj.WorldScreenRect.xMax-gObj.GetComponent<Renderer>().bounds.extents.x),DeviceObj.WorldScreenRect.yMax+ gObj.GetComponent<Renderer>().bounds.extents.y+20,ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1f*x_shift,-3.5f*x_shift);
            var pos  = new Vector3(gObj.transform.position.x,DeviceObj.WorldScreenRect.yMin- gObj.GetComponent<Renderer>().bounds.extents.y-20,ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f,1.5f);
            MovingObj.CreateMovingObject(gObj,pos,false, true, Interval,false);
            
            float nCycles = UnityEngine.Random.Range(1.5f,3f);
            float Decrement = UnityEngine.Random.Range(0.5f,1.5f);
            var bncObj = new BouncingObj(gObj,nCycles,Amplitude,Interval,Decrement,Vector3.zero,1,BouncingObj.BounceParam.Position,false,0f);
            Amplitude = UnityEngine.Random.Range(45f,60f);
            bncObj = new BouncingObj(gObj,nCycles,Amplitude,Interval,Decrement,Vector3.zero,1,BouncingObj.BounceParam.Rotation,false,0f);
            float delay = UnityEngine.Random.Range(0.01f,0.05f);
            yield return new WaitForSeconds(delay);
        }
    }
    
    /// <summary>
    /// Mirrors ShowConfetti in the other direction: balls rise from below the bottom edge to above
    /// the top, with 0.5 to 1.5 bounce cycles instead of 1.5 to 3.
    /// </summary>
    IEnumerator ShowBalls()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20f;
        
        float x_shift = -DeviceObj.WorldScreenRect.width*0.4f;
            var aClip = SoundObject.PlaySound ("win_bubbles",1f,1f,false,false);
        
        for (int i=0; i<_balls.Count; i++)
        {
            var gObj = _balls[i];
            gObj.transform.localScale = Vector3.one*UnityEngine.Random.Range(1f,0.7f);
            gObj.transform.position = new Vector3(x_shift/3f+UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin+gObj.GetComponent<Renderer>().bounds.extents.x,DeviceObj.WorldScreenRect.xMax-gObj.GetComponent<Renderer>().bounds.extents.x),DeviceObj.WorldScreenRect.yMin- gObj.GetComponent<Renderer>().bounds.extents.y-20,ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1f*x_shift,-3.5f*x_shift);
            var pos  = new Vector3(gObj.transform.position.x,DeviceObj.WorldScreenRect.yMax+gObj.GetComponent<Renderer>().bounds.extents.y+20,ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f,1.5f);
            MovingObj.CreateMovingObject(gObj,pos,false, true, Interval,false);
            float nCycles = UnityEngine.Random.Range(0.5f,1.5f);
            float Amplitude = UnityEngine.Random.Range(15f,30f);
            float Decrement = UnityEngine.Random.Range(0.5f,1.5f);
            var bncObj = new BouncingObj(gObj,nCycles,Amplitude,Interval,Decrement,Vector3.zero,1,BouncingObj.BounceParam.Position,false,0f);
            Amplitude = UnityEngine.Random.Range(45f,60f);
            bncObj = new BouncingObj(gObj,nCycles,Amplitude,Interval,Decrement,Vector3.zero,1,BouncingObj.BounceParam.Rotation,false,0f);
            float delay = UnityEngine.Random.Range(0.01f,0.05f);
            yield return new WaitForSeconds(delay);
        }
    }
    
    /// <summary>
    /// Balloons are scaled 1 to 2 and start below the screen, shifted left by 0.4 of its width.
    /// They rise to 350 units above the top edge while drifting right by 1 to 3.5 times that shift.
    /// Example: width 1000 gives a start shift of -400 and a drift of 400 to 1400.
    /// </summary>
    IEnumerator ShowBaloons()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20f;
        
        float x_shift = -DeviceObj.WorldScreenRect.width*0.4f;
        var aClip = SoundObject.PlaySound ("win_balloon",1f,1f,false,false);
        int cntr = 0;
        for (int i=0; i<_baloons.Count; i++)
        {
            var gObj = _baloons[i];
            gObj.transform.localScale = Vector3.one*UnityEngine.Random.Range(1f,2f);
            float Amplitude = UnityEngine.Random.Range(15f,30f);
            gObj.transform.position = new Vector3(x_shift+UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin+gObj.GetComponent<Renderer>().bounds.extents.x,DeviceObj.WorldScreenRect.xMax-gObj.GetComponent<Renderer>().bounds.extents.x),DeviceObj.WorldScreenRect.yMin- gObj.GetComponent<Renderer>().bounds.extents.y-20,ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1f*x_shift,-3.5f*x_shift);
            var pos  = new Vector3(gObj.transform.position.x+xFinalShift,DeviceObj.WorldScreenRect.yMax+gObj.GetComponent<Renderer>().bounds.extents.y+350,ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f,1.5f);
            MovingObj.CreateMovingObject(gObj,pos,false, true, Interval,false);

            float nCycles = UnityEngine.Random.Range(1.5f,3f);
            float Decrement = UnityEngine.Random.Range(0.5f,1.5f);
            var bncObj = new BouncingObj(gObj,nCycles,Amplitude,Interval-0.15f,Decrement,Vector3.zero,1,BouncingObj.BounceParam.Position,false,0f);

            float delay = UnityEngine.Random.Range(0.05f,0.15f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// правильный ответ
    /// </summary>
    IEnumerator RightAnswer (ButtonObjParams btnObj)
    {
        ButtonsGroup.LockAll (PersonsBtnGrp.GroupType);
        ButtonsGroup.LockAll (ButtonGroupType.Special);
        bPlayingRightAnswer = true;
        bool bStopWrongAnswer = false;
        int NumOfRightAnswers = 10;
        float ScalingTime = 0.4f;

        // проверка что объект не вылетит за координаты
        var mf = btnObj.gObj.transform.parent.gameObject.GetComponent<MeshFilter>();
        var m = mf.sharedMesh;
        // Keeps the enlarged panel within 95% of the screen height. Example: screen height 768 and
        // mesh height 1000 give about 0.73.
        float ScaleMax = DeviceObj.WorldScreenRect.size.y*0.95f/m.bounds.size.y;
        float Delay = 0;
        if (PlayedSoundInfo == null)
            yield break;
        // Fades the playing clip over 0.3 s and waits 0.5 s in total before stopping it, so it
        // cannot overlap the praise clip.
        if (PlayedSoundInfo.source != null)
        {
            float FadingInterval = 0.3f;
            SoundObject.FadeSound(PlayedSoundInfo,0f,FadingInterval);
            Delay = FadingInterval + 0.2f;
            bStopWrongAnswer = true;
        }
        yield return new WaitForSeconds(Delay);

        if (bStopWrongAnswer)
                SoundObject.StopSound(PlayedSoundInfo);
        
        
        float ScreenMiddle = (ScreenRightCorner.x+ScreenLeftCorner.x)/2f;
        var pos = btnObj.gObj.transform.position;
        var OrigScale = btnObj.gObj.transform.parent.localScale;
        float xShift = 0f;
        
        // скрываем остальные пэрсы (они и подложки нужны следующему вопросу, поэтому не уничтожаются)

        AlphaObj.CreateAlphaObj(SelectedQuestion.WrongPerses[0].gObj.transform.parent.gameObject,0f,true,ScalingTime*0.5f,true,false);
        AlphaObj.CreateAlphaObj(SelectedQuestion.WrongPerses[1].gObj.transform.parent.gameObject,0f,true,ScalingTime*0.5f,true,false);

        AlphaObj.CreateAlphaObj(SelectedQuestion.WrongPerses[0].gObj,0f,true,ScalingTime*0.5f,true,false);
        AlphaObj.CreateAlphaObj(SelectedQuestion.WrongPerses[1].gObj,0f,true,ScalingTime*0.5f,true,false);

        yield return new WaitForSeconds(ScalingTime*0.4f);

        // запускаем движение на центр экрана и одновременно - проигрывание ответа
        MovingObj.CreateMovingObject (btnObj.gObj.transform.parent.gameObject,new Vector3 (ScreenMiddle,pos.y,pos.z),false,true,ScalingTime);
        
        ScalingObj.CreateScalingObj(btnObj.gObj.transform.parent.gameObject,Vector3.one*ScaleMax,true,ScalingTime);
        
        // Gives 1 to 9; "D2" pads it to two digits, so 7 plays "ObjectsInfo/R_07".
        var idx = UnityEngine.Random.Range(1,NumOfRightAnswers);
        PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo ("ObjectsInfo/R_"+idx.ToString("D2"),1f,1f,false,false);

        yield return new WaitForSeconds(PlayedSoundInfo.clip.length+0.4f);

        // теперь проигрываем имя "экспота" и только после окончания ответа.
        var ObjName = "ObjectsInfo/"+btnObj.gObj.name;

        // The character's own name clip, played after the praise clip has finished.
        var ObjNameInfo = SoundObject.PlaySound_ReturnInfo ("ObjectsInfo/"+btnObj.gObj.name,1f,1f,false,false);
        
        yield return new WaitForSeconds(ObjNameInfo.clip.length+0.2f);

        RightAnswerCntr++;
        var nNumber = 3;
            
        if (RightAnswerCntr == 1)
        {

            if (showCntr == 0)
            {
                var aClip = SoundObject.PlaySound ("win_balloon",0.5f,1f,false,false);
                StartCoroutine (ShowBaloons());
            }
            else if (showCntr == 1) 
            {
                var aClip = SoundObject.PlaySound ("win_confetti",0.5f,1f,false,false);
                StartCoroutine (ShowConfetti());
            }
            else if (showCntr == 2)
            {
                var aClip = SoundObject.PlaySound ("win_bubbles",0.5f,1f,false,false);
                StartCoroutine (ShowBalls());
            }
            showCntr++;
            if (showCntr >= nNumber)
            {
                showCntr = 0;
            }
            
            RightAnswerCntr = 0;
        }
        
        // ждем
        yield return new WaitForSeconds(1.3f);
        
        // скрываем и правильный пэрс
        AlphaObj.CreateAlphaObj(btnObj.gObj.transform.parent.gameObject,0f,true,ScalingTime,true,false);
        AlphaObj.CreateAlphaObj(btnObj.gObj,0f,true,ScalingTime,true,false);
        
        yield return new WaitForSeconds(ScalingTime);
        
        // OrigScale was captured before enlarging, so the panel is back at its normal size when
        // ShowPerses reuses it.
        btnObj.gObj.transform.parent.localScale = OrigScale;
        ButtonsGroup.UnlockAll (PersonsBtnGrp.GroupType);
        ButtonsGroup.UnlockAll (ButtonGroupType.Special);
        bPlayingWrongAnswer = false;
        bPlayingRightAnswer = false;
        Destroy(DummyAtCenter);
        // Starts the next round; ShowPerses locks the buttons again until the question has been
        // asked.
        SelectQuestion();
    }
    
    /// <summary>
    /// Locks the two wrong characters and the Special group, shakes the tapped panel by rotation
    /// and plays a random wrong-answer clip. After the clip plus 0.3 s everything is unlocked
    /// again. If a right answer is already playing, no clip plays and the delay is 0.
    /// </summary>
    IEnumerator WrongAnswer (ButtonObjParams btnObj)
    {
        SelectedQuestion.WrongPerses[0].bLocked = true;
        SelectedQuestion.WrongPerses[1].bLocked = true;
        bPlayingWrongAnswer = true;
        int NumOfWrongAnswers = 8;

        // Запрещаем нажатие все любых кнопок до окончания текущего процесса 
        ButtonsGroup.LockAll (ButtonGroupType.Special);
       
        BouncingObj bo = new BouncingObj (btnObj.gObj.transform.parent.gameObject,2f,15f,1f,1.5f, Vector3.zero,3,BouncingObj.BounceParam.Rotation,true,0f);
        // Gives 1 to 7, so the path becomes for example "ObjectsInfo/W_03".
        int idx = UnityEngine.Random.Range(1,NumOfWrongAnswers);
        float Delay = 0;

        // если правильный ответ еще не начат. то значит, можно проиграть данный неправильный. при нажатии ученика
        // правильный ответ может начаться почти вслед ... 
        if (!bPlayingRightAnswer)
        {
            PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo ("ObjectsInfo/W_0"+idx,1f,1f,false,false);
            Delay = PlayedSoundInfo.clip.length+0.3f;
        }
        
        yield return new WaitForSeconds (Delay);
        ButtonsGroup.UnlockAll (ButtonGroupType.Special);
        bPlayingWrongAnswer = false;
        SelectedQuestion.WrongPerses[0].bLocked = false;
        SelectedQuestion.WrongPerses[1].bLocked = false;
    }
    #endregion
}
