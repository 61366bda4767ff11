/*
 * Turns touch presses and releases on a sprite button into on/off flags in UniversalInput. Awake
 * subscribes one handler to both the PressGesture and the ReleaseGesture, which RequireComponent
 * guarantees are present. A recognized press sets the flag chosen by buttonType to true, and a
 * recognized release sets it to false. The flag stays true while the button is held, and other
 * code polls it.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Events;

[RequireComponent(typeof(PressGesture))]
[RequireComponent(typeof(ReleaseGesture))]
[RequireComponent(typeof(SpriteRenderer))]
public class ButtonTouchUI : MonoBehaviour {
    /// <summary>
    /// Each value maps to exactly one UniversalInput flag in SetKey.
    /// </summary>
    public enum Type
    {
        Left,
        Right,
        Up,
        Down,
        Nitro,
        Skip,
        Prev,
        Pause,
        Reset
    }

	public ButtonTouchUI.Type buttonType;

    void Awake()
    {
        GetComponent<PressGesture>().StateChanged += HandleStateChanged;
        GetComponent<ReleaseGesture>().StateChanged += HandleStateChanged;
    }

    /// <summary>
    /// Acts only on the Recognized state. The sender is matched by its exact runtime type, so a
    /// subclass of either gesture would set no flag.
    /// </summary>
    void HandleStateChanged (object sender, GestureStateChangeEventArgs e)
    {
        if (e.State == Gesture.GestureState.Recognized)
        {
            if ( sender.GetType() == typeof ( PressGesture ))
            {
                SetKey( true );
            }
            
            if (sender.GetType() == typeof( ReleaseGesture ))
            {
                SetKey( false );
            }
        }
    }

    /// <summary>
    /// Writes only the single flag for this button's type; all other flags are left as they are.
    /// </summary>
    void SetKey( bool keyState )
    {
        switch (buttonType)
        {
        case ButtonTouchUI.Type.Left:
            UniversalInput.LeftKey = keyState;
            break;
        case ButtonTouchUI.Type.Right:
            UniversalInput.RightKey = keyState;
            break;
        case ButtonTouchUI.Type.Up:
            UniversalInput.UpKey = keyState;
            break;
        case ButtonTouchUI.Type.Down:
            UniversalInput.DownKey = keyState;
            break;
        case ButtonTouchUI.Type.Nitro:
            UniversalInput.NitroKey = keyState;
            break;
        case ButtonTouchUI.Type.Prev:
            UniversalInput.PrevKey = keyState;
            break;
        case ButtonTouchUI.Type.Skip:
            UniversalInput.SkipKey = keyState;
            break;
        case ButtonTouchUI.Type.Pause:
            UniversalInput.PauseKey = keyState;
            break;
        case ButtonTouchUI.Type.Reset:
            UniversalInput.ResetKey = keyState;
            break;
        }
    }
}
