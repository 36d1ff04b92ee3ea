using UnityEngine.UIElements;

public class AutoButton : Button
{
	//Variables
	public string buttonText { get; set; }

	//Functions
	// constructor
	public AutoButton()
	{
		// Every hover and click plays the shared interface sounds through UIController, whether
		// the button was made in code or in UXML.
		RegisterCallback<MouseEnterEvent>(OnMouseEnter);
		RegisterCallback<ClickEvent>(OnClick);
	}

	private void OnMouseEnter(MouseEnterEvent evt)
	{
		UIController.PlayOverSound();
	}
	private void OnClick(ClickEvent evt)
	{
		UIController.PlayClickSound();
	}
	// Custom UXML attributes for the component editor
	public new class UxmlFactory : UxmlFactory<AutoButton, UxmlTraits> { }
    /// <summary>
    /// Reads the buttonText UXML attribute and copies it to the visible text. Without the
    /// attribute, the label is empty.
    /// </summary>
    public new class UxmlTraits : VisualElement.UxmlTraits
    {
        // Declare custom attribute
        UxmlStringAttributeDescription buttonName = new UxmlStringAttributeDescription { name = "buttonText", defaultValue = ""};

        // Initialize the element with values from UXML custom attributes
        public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
        {
            base.Init(ve, bag, cc);

            (ve as AutoButton).buttonText = buttonName.GetValueFromBag(bag, cc);
            (ve as AutoButton).text = (ve as AutoButton).buttonText;
        }
    }
}
