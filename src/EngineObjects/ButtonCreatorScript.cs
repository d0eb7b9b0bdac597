using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EngineObjects;
using Object = UnityEngine.Object;

namespace EngineObjects
{
    // this is a static class that contains some support classes for writing info about Buttons into .txt format, as well as reading from .txt
    public static class AbstractButtonSetter
    {
        public class BtnOrObjectInfo
        {
            public float MinX = Mathf.Infinity, MinY = Mathf.Infinity, MaxX = Mathf.Infinity, MaxY = Mathf.Infinity;
            public int width, height;
            public bool bThisIsButton;
            public Vector3 pos,
                scale;
            public string TextureName;
            public GameObject gObj;
            public GameObject Parent;
            public string ListOfChildren;
            // ButtonSettingsSet class instance as a popup window, is included inside to contain all buttons' settings:
            public string ButtonSettingsSet;
            public List<String> Animations;
            public List<String> Sounds;
        }

        public class ButtonSettingsSet
        {
            public string AreaType;
            public string ButtonGroup;
            public string BtnType;
            public string bLockAllGroups;
            public string bLockOwnGroup;
            public string LockingInterval;
        }

    }
}

public class ButtonCreator : MonoBehaviour
{
    public ButtonAreaType AreaType;
    public ButtonGroupType ButtonGroup;
    public ButtonType BtnType;
    public string RadioButtonGroupName = string.Empty;

    private bool bButtonCreated = false;
    private bool bWaitingForSliderCreation = false;

    private GameObject SliderPointerObj;
    private ButtonObjParams SliderPointerBtn;
    private ButtonObjParams btnObj;

    // tries to create a slider, by taking into account that it's pointer arrow might not have been created at this moment
    private void TryToCreateSlider()
    {
        // Trying to reassign it (because something can go wrong, and pointer object will be destroyed in the meanwhile (i.e. don't trust it)
        if (SliderPointerObj == null)
        {
            ButtonObjParams sliderPointerBtn = EngineUtils.GetChild(btnObj.gObj.transform, ButtonGroupType.SliderPointer);
            if (sliderPointerBtn != null)
            {
                bWaitingForSliderCreation = false;
                SliderSettings sliderSettings = gameObject.GetComponent<SliderSettings>();
                SliderObj.CreateNewSlider(sliderPointerBtn, btnObj, sliderSettings.Slider_Orientation, sliderSettings.DefaultValue, sliderSettings.MinValue, sliderSettings.MaxValue, sliderSettings.SliderSymbol, sliderSettings.Color_Min, sliderSettings.Color_Max);
            }
        }
    }

    private void CreateButton()
    {
        bButtonCreated = true;

        bool bSharedMatHasMainTexture = true;
        if (gameObject.GetComponent<Renderer>() != null &&
            gameObject.GetComponent<Renderer>().sharedMaterial != null &&
            gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture != null)
        {
            bSharedMatHasMainTexture = false;

            // getting sizes from shared material
            btnObj = ButtonObj.CreateButtonObj(gameObject, AreaType, ButtonGroup,
                BtnType, new Rect(), RadioButtonGroupName);
        }

        // if no shared material with mainTexture was found, then we try to find Renderer, that covers Collider Bounds (Bounds of collider)
        if (bSharedMatHasMainTexture)
        {
            BoxCollider box = gameObject.GetComponent<BoxCollider>();
            if (box != null)
            {
                Rect r = new Rect(box.bounds.min.x, box.bounds.min.y, box.bounds.size.x, box.bounds.size.y);
                btnObj = ButtonObj.CreateButtonObj(gameObject, AreaType, ButtonGroup,
                    BtnType, r, RadioButtonGroupName);
            }
        }

        if (btnObj != null && btnObj.ButtonGroupType == ButtonGroupType.SliderBase)
        {
            bWaitingForSliderCreation = true;
        }

    }

    void Start()
    {
        CreateButton();
    }

    private void Update()
    {
        if (!bButtonCreated)
        {
            CreateButton();
        }
        if (bWaitingForSliderCreation)
        {
            TryToCreateSlider();
        }
    }

}
