using System;
using UnityEngine;
using UnityEngine.UIElements;

public class Slider : VisualElement
{
    //Variables
    private SliderInt slider;
    private Label numValue;
    private VisualElement valuePopUp;
    private VisualElement dragger;
    private VisualElement newDragger;
    private VisualElement fillBar;
    public Action<int> OnValueChanged;

    //Functions
    // constructor
    public Slider() : this("Default Slider") { }
    /// <summary>
    /// Wraps a SliderInt from 0 to 100 and draws custom overlays (dragger, fill bar, value pop-up)
    /// on top of it. The style sheet must exist under Resources at StyleSheets/CustomControls.
    /// </summary>
    public Slider(string sliderString)
    {
        styleSheets.Add(Resources.Load<StyleSheet>("StyleSheets/CustomControls"));
        InitVisualElements(sliderString);
        InitCallbacks();
    }

    // initialize this visualelement, create all children visualelements, add them to this visualelement papa !!
    private void InitVisualElements(string sliderString)
    {
        // create and insert main slider
        slider = new SliderInt(sliderString, 0, 100, SliderDirection.Horizontal, 0);
        slider.name = "Slider";
        // This is set before InitCallbacks runs, so the starting value of 25 never raises
        // OnValueChanged.
        slider.value = 25;
        Add(slider);
        // get dragger (scroller), so we can set its position onValueChanged
        dragger = slider.Q("unity-dragger");
        // "unity-dragger" and "unity-slider-int__input" are Unity's built-in element names. The
        // code after these checks assumes both were found.
        if (dragger == null)
        {
            Debug.LogError("Dragger not found");
        }
        // get input box, and create a custom overlay
        VisualElement inputBox = this.Q<VisualElement>(null, "unity-slider-int__input");
        if (inputBox == null)
        {
            Debug.LogError("VisualElement not found");
        }
        inputBox.name = "SliderContainer";
        inputBox.AddToClassList("SliderContainer");
        VisualElement containerOverlay = new VisualElement();
        containerOverlay.name = "ContainerSpriteOverlay";
        containerOverlay.AddToClassList("ContainerSpriteOverlay");
        // The overlays ignore picking so pointer events still reach the real slider underneath.
        containerOverlay.pickingMode = PickingMode.Ignore;
        inputBox.parent.Add(containerOverlay);

        // create  dragger fill bar (electric bar thing)
        fillBar = new VisualElement();
        fillBar.name = "FillBar";
        fillBar.AddToClassList("fillBar");
        dragger.Add(fillBar);

        // create custom dragger
        newDragger = new VisualElement();
        newDragger.name = "NewDragger";
        newDragger.AddToClassList("newDragger");
        newDragger.pickingMode = PickingMode.Ignore;
        slider.Add(newDragger);

        // create value popup visualelement, that shows the current value above the dragger
        valuePopUp = new VisualElement();
        valuePopUp.name = "PopUp";
        valuePopUp.AddToClassList("PopUp");
        valuePopUp.pickingMode = PickingMode.Ignore;
        valuePopUp.AddToClassList("PopUpHidden");
        slider.Add(valuePopUp);

        numValue = new Label();
        numValue.name = "NumValue";
        numValue.AddToClassList("NumValue");
        numValue.text = slider.value.ToString();
        valuePopUp.Add(numValue);
    }

    // init callbacks
    private void InitCallbacks()
    {
        slider.RegisterCallback<ChangeEvent<int>>(OnSliderValueChanged);
        // Layout sizes are zero until the first layout pass, so the overlay is placed again
        // whenever the geometry changes.
        slider.RegisterCallback<GeometryChangedEvent>((GeometryChangedEvent ev) => { UpdateDraggerPosition(); });
        // The pop-up is only visible while the slider holds mouse capture, that is, during a drag.
        slider.RegisterCallback<MouseCaptureEvent>((MouseCaptureEvent ev) => { valuePopUp.RemoveFromClassList("PopUpHidden"); });
        slider.RegisterCallback<MouseCaptureOutEvent>((MouseCaptureOutEvent ev) => { valuePopUp.AddToClassList("PopUpHidden"); });
    }

    // called when value is changed
    private void OnSliderValueChanged(ChangeEvent<int> value)
    {
        UpdateDraggerPosition();
        numValue.text = value.newValue.ToString();
        if(OnValueChanged != null)
        {
            OnValueChanged(value.newValue);
        }
    }

    // update dragger position, so it matches the sliders draggers position
    private void UpdateDraggerPosition()
    {
        // Centres the custom dragger on the real one. If newDragger is 40 px wide and dragger is
        // 20 px, it shifts 10 px left. The pop-up is also lifted by half its height plus 30 px.
        Vector2 virtualDraggerOffset = new Vector2((newDragger.layout.width - dragger.layout.width) / 2, (newDragger.layout.height - dragger.layout.height) / 2);
        Vector2 virtualDraggerOffsetPopUp = new Vector2((valuePopUp.layout.width - dragger.layout.width) / 2, valuePopUp.layout.height / 2 + 30); // POP UP PIXEL OFFSET
        // The real dragger's position is in its parent's space, so it goes through world space
        // into newDragger's parent space.
        Vector2 localPosition = dragger.parent.LocalToWorld((Vector2)dragger.transform.position);
        localPosition = newDragger.parent.WorldToLocal(localPosition);
        newDragger.transform.position = localPosition - virtualDraggerOffset;
        valuePopUp.transform.position = localPosition - virtualDraggerOffsetPopUp;
    }

    // Custom UXML attributes for the component editor
    public new class UxmlFactory : UxmlFactory<Slider, UxmlTraits> { }
    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
}
