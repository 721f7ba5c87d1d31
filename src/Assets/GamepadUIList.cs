/*
 * Moves a highlight through Unity UI buttons using a gamepad's directional axes, either along a
 * flat array of buttons or across a grid of rows built from child names, and fires the highlighted
 * button's onClick. Each frame, Update hands the axes to CheckButtonsClick, which turns a newly
 * pressed direction into one move. The move handlers work out the next index, or the next row and
 * column, and pass it to SetButtonFocused. Every focus change first restores the old button's
 * color from normalColor, then saves the new button's color there and paints it checkedColor, so
 * the restore must always come before the next capture. Depending on typeActionTime, the button
 * fires either when it gains focus or when joystick button 1 is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamepadUIList : MyBehaviour
{
    /// <summary>
    /// Buttons walked in list mode, in order; currentButtonIndex indexes into this array.
    /// </summary>
    [SerializeField]
    private Button[] targetButtonsList;
    /// <summary>
    /// Parent whose children are looked up by name to build the grid at Start.
    /// </summary>
    [SerializeField]
    private Transform targetButtonsGridParrent;
    /// <summary>
    /// One string per grid row, each holding comma-separated child names; spaces are removed before
    /// splitting.
    /// </summary>
    [SerializeField]
    private string[] targetButtonsGridNamesRows;
    /// <summary>
    /// True selects list mode (targetButtonsList), false selects grid mode (targetButtonsGrid).
    /// </summary>
    [SerializeField]
    private bool listOrGrid;
    /// <summary>
    /// True colors the button's Text component, false its Image component, both when highlighting
    /// and when restoring.
    /// </summary>
    [SerializeField]
    private bool textOrImage;
    [SerializeField]
    private Color checkedColor;
    /// <summary>
    /// When set together with scrollByButtonIndex, list focus scrolls this view vertically to match
    /// the button's place in the array.
    /// </summary>
    [SerializeField]
    private ScrollRect scrollList;
    [SerializeField]
    private bool scrollByButtonIndex;
    /// <summary>
    /// Click fires the focused button on joystick button 1; Focus fires it every time focus is set.
    /// </summary>
    [SerializeField]
    private TypeActionTime typeActionTime;
    /// <summary>
    /// In list mode, Vertical lets only up and down move, Horizontal only left and right, and Both
    /// lets all four; up and left step back, down and right step forward.
    /// </summary>
    [SerializeField]
    private TypeListNaviagationArrows listNaviagationArrows;

    enum TypeActionTime { Click, Focus }
    enum TypeListNaviagationArrows { Vertical, Horizontal, Both };

    /// <summary>
    /// When false, Update ignores gamepad input; see the property for the side effects of changing
    /// it.
    /// </summary>
    [SerializeField]
    private bool controllAviable = true;

    /// <summary>
    /// Color the focused button had before it was painted checkedColor; holds one button's color at
    /// a time.
    /// </summary>
    private Color normalColor;
    /// <summary>
    /// -1 means no list button has been highlighted yet.
    /// </summary>
    private short currentButtonIndex = -1;
    /// <summary>
    /// Row of the grid focus; currentButtonGridY is the column within that row, and both at -1
    /// means no grid focus.
    /// </summary>
    private short currentButtonGridX = -1;
    private short currentButtonGridY = -1;
    /// <summary>
    /// Rows of buttons; rows can differ in length, since names not found under the parent are left
    /// out.
    /// </summary>
    private List<List<Button>> targetButtonsGrid;

    /// <summary>
    /// Per-direction latch, set after a move and kept while the axis stays at that extreme, so
    /// holding a direction moves only once.
    /// </summary>
    private bool isUpIgnored;
    private bool isDownIgnored;
    private bool isLeftIgnored;
    private bool isRightIgnored;

	/// <summary>
	/// Grid mode builds the grid only when a parent and at least one row are set, then focuses row
	/// 0, column 0; list mode focuses index 0.
	/// </summary>
	private void Start ()
    {
        if(!listOrGrid)
        {
            if(targetButtonsGridParrent != null && targetButtonsGridNamesRows.Length > 0)
            {
                FillButtonsArrays(targetButtonsGridParrent, targetButtonsGridNamesRows);
            }
            SetButtonFocused(0, 0);
        }
        else
        {
            SetButtonFocused(0);
        }
	}
	
	/// <summary>
	/// Input is read only when this menu is controllable and GameSettings.GamepadEnabled is true.
	/// </summary>
	private void Update()
    {
        if (!ControllAviable || !GameSettings.GamepadEnabled)
        {
            return;
        }

        CheckButtonsClick();
    }

    /// <summary>
    /// Управляемость меню
    /// </summary>
    public bool ControllAviable
    {
        get
        {
            return controllAviable;
        }

        // Turning control on focuses the first button whose IsActive is true in list mode, or
        // re-focuses the last grid position in grid mode. Turning it off restores the highlighted
        // button's normal color but keeps the index, so a later enable can repaint it.
        set
        {
            controllAviable = value;
            if (value)
            {
                if (listOrGrid)
                {
                    for (int i = 0; i < targetButtonsList.Length; i++)
                    {
                        if (targetButtonsList[i].IsActive())
                        {
                            SetButtonFocused((short)i);
                            break;
                        }
                    }
                }
                else
                {
                    SetButtonFocused(currentButtonGridX, currentButtonGridY);
                }
            }
            else
            {
                ResetColorToChecked();
            }
        }
    }

    /// <summary>
    /// Does nothing when the array is missing or empty, the gamepad is off, or the button at index
    /// is not active and enabled; in those cases the old highlight stays in place.
    /// </summary>
    public void SetButtonFocused(short index)
    {
        if (targetButtonsList == null || !GameSettings.GamepadEnabled)
        {
            return;
        }

        if (targetButtonsList.Length <= 0)
        {
            return;
        }

        if(!targetButtonsList[index].isActiveAndEnabled)
        {
            return;
        }

        ResetColorToChecked();

        currentButtonIndex = index;

        SetCurrentButtonColorToChecked();

        if (scrollList && scrollByButtonIndex)
        {
            // Maps index to a vertical position running from 1 at the first button to 0 at the
            // last, which are the top and bottom of a ScrollRect. For 5 buttons, index 0 gives 1,
            // index 2 gives |2/4 - 1| = 0.5, and index 4 gives 0; a single button gives 1.
            float position = targetButtonsList.Length > 1 ? Mathf.Abs((currentButtonIndex / (targetButtonsList.Length - 1f)) - 1f) : 1f;
            scrollList.normalizedPosition = new Vector2(.5f, position);
        }

        if(typeActionTime == TypeActionTime.Focus)
        {
            OnActivateFocused();
        }
    }

    /// <summary>
    /// Puts normalColor back on the current list button or grid cell, undoing the checked color; it
    /// skips when no position is recorded.
    /// </summary>
    void ResetColorToChecked()
    {
        if(currentButtonIndex != -1 || (currentButtonGridX != -1 && currentButtonGridY != -1))
        {
            if(listOrGrid)
            {
                if (textOrImage)
                {
                    targetButtonsList[currentButtonIndex].GetComponent<Text>().color = normalColor;
                }
                else
                {
                    targetButtonsList[currentButtonIndex].GetComponent<Image>().color = normalColor;
                }
            }
            else
            {
                if (textOrImage)
                {
                    targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Text>().color = normalColor;
                }
                else
                {
                    targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Image>().color = normalColor;
                }
            }
        }
    }

    /// <summary>
    /// Saves the current button's color into normalColor, then paints it checkedColor. The save has
    /// to come first, and calling this twice without ResetColorToChecked in between would store
    /// checkedColor as the normal color.
    /// </summary>
    void SetCurrentButtonColorToChecked()
    {
        if (currentButtonIndex != -1 || (currentButtonGridX != -1 && currentButtonGridY != -1))
        {
            if (listOrGrid)
            {
                if (textOrImage)
                {
                    normalColor = targetButtonsList[currentButtonIndex].GetComponent<Text>().color;
                }
                else
                {
                    normalColor = targetButtonsList[currentButtonIndex].GetComponent<Image>().color;
                }

                if (textOrImage)
                {
                    targetButtonsList[currentButtonIndex].GetComponent<Text>().color = checkedColor;
                }
                else
                {
                    targetButtonsList[currentButtonIndex].GetComponent<Image>().color = checkedColor;
                }
            }
            else
            {
                if (textOrImage)
                {
                    normalColor = targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Text>().color;
                }
                else
                {
                    normalColor = targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Image>().color;
                }

                if (textOrImage)
                {
                    targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Text>().color = checkedColor;
                }
                else
                {
                    targetButtonsGrid[currentButtonGridX][currentButtonGridY].GetComponent<Image>().color = checkedColor;
                }
            }
        }
    }

    /// <summary>
    /// Swaps in a new button array at runtime and focuses its first button.
    /// </summary>
    public void FillButtonsArray(Button[] buttons)
    {
        ResetColorToChecked();

        // Cleared after the restore so that the restore inside SetButtonFocused does not index the
        // new array with the old position.
        currentButtonIndex = -1;
        targetButtonsList = buttons;
        SetButtonFocused(0);
    }

    /// <summary>
    /// Rebuilds the grid from row strings, each naming children of parent; for example, "Play,
    /// Options,Quit" becomes the row Play, Options, Quit.
    /// </summary>
    public void FillButtonsArrays(Transform parrent, string[] buttons)
    {
        ResetColorToChecked();

        currentButtonGridX = -1;
        currentButtonGridY = -1;
        targetButtonsGrid = new List<List<Button>>();

        foreach (string row in buttons)
        {
            string[] words = row.Replace(" ", string.Empty).Split(new char[] { ',' });

            List<Button> list = new List<Button>();

            foreach (string buttonName in words)
            {
                // Transform.Find searches by name under parent; a name that is not found is
                // skipped, so later buttons in that row shift left one column.
                Transform buttonTransform = parrent.Find(buttonName);
                if (buttonTransform != null)
                {
                    list.Add(buttonTransform.GetComponent<Button>());
                }
            }
            targetButtonsGrid.Add(list);
        }
        SetButtonFocused(0, 0);
    }

    /// <summary>
    /// x is the row and y the column in targetButtonsGrid; unlike the list overload, there is no
    /// active check here.
    /// </summary>
    public void SetButtonFocused(short x, short y)
    {
        if (targetButtonsGrid == null || !GameSettings.GamepadEnabled)
        {
            return;
        }

        ResetColorToChecked();

        currentButtonGridX = x;
        currentButtonGridY = y;

        SetCurrentButtonColorToChecked();

        if (typeActionTime == TypeActionTime.Focus)
        {
            OnActivateFocused();
        }
    }

    /// <summary>
    /// Each direction acts only on the frame its raw axis first reaches exactly -1 or 1. For
    /// example, holding left for ten frames calls OnArrowLeft_Click once, and the latch clears on
    /// the first frame the axis leaves -1.
    /// </summary>
    void CheckButtonsClick()
    {
        //Левая
        if (Input.GetAxisRaw("GamepadArrowsHorizontal") == -1)
        {
            if(!isLeftIgnored)
            {
                OnArrowLeft_Click();
                isLeftIgnored = true;
            }
        }
        if (isLeftIgnored)
        {
            isLeftIgnored = Input.GetAxisRaw("GamepadArrowsHorizontal") == -1;
        }

        //Правая
        if (Input.GetAxisRaw("GamepadArrowsHorizontal") == 1)
        {
            if (!isRightIgnored)
            {
                OnArrowRight_Click();
                isRightIgnored = true;
            }
        }
        if (isRightIgnored)
        {
            isRightIgnored = Input.GetAxisRaw("GamepadArrowsHorizontal") == 1;
        }
        
        //Верхняя
        if (Input.GetAxisRaw("GamepadArrowsVertical") == 1)
        {
            if (!isUpIgnored)
            {
                OnArrowUp_Click();
                isUpIgnored = true;
            }
        }
        if (isUpIgnored)
        {
            isUpIgnored = Input.GetAxisRaw("GamepadArrowsVertical") == 1;
        }

        //Нижняя
        if (Input.GetAxisRaw("GamepadArrowsVertical") == -1)
        {
            if (!isDownIgnored)
            {
                OnArrowDown_Click();
                isDownIgnored = true;
            }
        }
        if (isDownIgnored)
        {
            isDownIgnored = Input.GetAxisRaw("GamepadArrowsVertical") == -1;
        }

        // Joystick button 1 fires the focused button only in Click mode; in Focus mode the button
        // already fired when it gained focus.
        if (Input.GetKeyDown("joystick button 1"))
        {
            if(typeActionTime == TypeActionTime.Click)
                OnActivateFocused();
        }
    }
    
    void OnArrowUp_Click()
    {
        if(listOrGrid)
        {
            if (targetButtonsList == null || listNaviagationArrows == TypeListNaviagationArrows.Horizontal)
            {
                return;
            }
            SetListButtonUpper();
        }
        else
        {
            if (targetButtonsGrid == null)
            {
                return;
            }

            // Up goes to the previous row, wrapping from row 0 to the last row.
            short nextButtonX = (short)(currentButtonGridX - 1);
            if (nextButtonX < 0)
            {
                nextButtonX = (short)(targetButtonsGrid.Count - 1);
            }
            // The column is clamped to the new row's last index; moving from row 0, column 3 into
            // a last row of 2 buttons lands focus on column min(3, 1) = 1.
            SetButtonFocused(nextButtonX, (short)Mathf.Min(currentButtonGridY, targetButtonsGrid[nextButtonX].Count - 1));
        }
    }

    void OnArrowDown_Click()
    {
        if(listOrGrid)
        {
            if (targetButtonsList == null || listNaviagationArrows == TypeListNaviagationArrows.Horizontal)
            {
                return;
            }
            SetListButtonLower();
        }
        else
        {
            if (targetButtonsGrid == null)
            {
                return;
            }

            // Down goes to the next row, wrapping from the last row to row 0; the column is
            // clamped the same way as for up.
            short nextButtonX = (short)(currentButtonGridX + 1);
            if (nextButtonX >= targetButtonsGrid.Count)
            {
                nextButtonX = 0;
            }
            SetButtonFocused(nextButtonX, (short)Mathf.Min(currentButtonGridY, targetButtonsGrid[nextButtonX].Count - 1));
        }
    }

    void OnArrowLeft_Click()
    {
        if(listOrGrid)
        {
            if (targetButtonsList == null || listNaviagationArrows == TypeListNaviagationArrows.Vertical)
            {
                return;
            }
            SetListButtonUpper();
        }
        else
        {
            if (targetButtonsGrid == null)
            {
                return;
            }

            // Left moves within the current row, wrapping from column 0 to the row's last column.
            short nextButtonY = (short)(currentButtonGridY - 1);
            if (nextButtonY < 0)
            {
                nextButtonY = (short)(targetButtonsGrid[currentButtonGridX].Count - 1);
            }
            SetButtonFocused(currentButtonGridX, nextButtonY);
        }
    }

    void OnArrowRight_Click()
    {
        if(listOrGrid)
        {
            if (targetButtonsList == null || listNaviagationArrows == TypeListNaviagationArrows.Vertical)
            {
                return;
            }
            SetListButtonLower();
        }
        else
        {
            if (targetButtonsGrid == null)
            {
                return;
            }

            // Right moves within the current row, wrapping past the last column to column 0.
            short nextButtonY = (short)(currentButtonGridY + 1);
            if (nextButtonY >= targetButtonsGrid[currentButtonGridX].Count)
            {
                nextButtonY = 0;
            }
            SetButtonFocused(currentButtonGridX, nextButtonY);
        }
    }

    /// <summary>
    /// Запустить
    /// </summary>
    void OnActivateFocused()
    {
        // Invokes the onClick of the button at the current position; an out-of-range index into
        // the array or the row lists is caught and logged as an error instead of being thrown.
        if(listOrGrid)
        {
            try
            {
                targetButtonsList[currentButtonIndex].onClick.Invoke();
            }
            catch (System.IndexOutOfRangeException)
            {
                Debug.LogError("Нет кнопки с таким индексом.");
            }
        }
        else
        {
            try
            {
                targetButtonsGrid[currentButtonGridX][currentButtonGridY].onClick.Invoke();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                Debug.LogError("Нет кнопки с таким индексом.");
            }
        }
    }

    void SetListButtonUpper()
    {
        // Returning when no button is active is what lets the loop below end, since the loop runs
        // until it finds an active button.
        if (targetButtonsList.Length == 0 || !System.Array.Exists(targetButtonsList, button => button.IsActive()))
        {
            return;
        }

        // Steps back with wrap, skipping inactive buttons; with 4 buttons, current index 0 and
        // button 3 inactive, it tries 3 and then lands on 2. Starting from -1, it begins at the
        // last button.
        short nextButtonIndex = (short)(currentButtonIndex - 1);
        if (nextButtonIndex < 0)
        {
            nextButtonIndex = (short)(targetButtonsList.Length - 1);
        }

        while (!targetButtonsList[nextButtonIndex].IsActive())
        {
            nextButtonIndex--;
            if (nextButtonIndex < 0)
            {
                nextButtonIndex = (short)(targetButtonsList.Length - 1);
            }
        }

        SetButtonFocused(nextButtonIndex);
    }

    void SetListButtonLower()
    {
        if (targetButtonsList.Length == 0 || !System.Array.Exists(targetButtonsList, button => button.IsActive()))
        {
            return;
        }

        // Steps forward with wrap, skipping inactive buttons; starting from -1 it begins at index
        // 0, and from the last index it wraps to 0.
        short nextButtonIndex = (short)(currentButtonIndex + 1);
        if (nextButtonIndex >= targetButtonsList.Length)
        {
            nextButtonIndex = 0;
        }

        while (!targetButtonsList[nextButtonIndex].IsActive())
        {
            nextButtonIndex++;
            if (nextButtonIndex >= targetButtonsList.Length)
            {
                nextButtonIndex = 0;
            }
        }

        SetButtonFocused(nextButtonIndex);
    }
}
