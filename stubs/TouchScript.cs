/*
 * Stand-in for the TouchScript library (not its code): a gesture raises StateChanged whenever its
 * State is set (the host sets it when a player presses or releases a touch button), and the
 * TouchManager keeps the DPI it is given.
 */
using System;
using UnityEngine;

namespace TouchScript {
	public class TouchManager : MonoBehaviour {
		public float LiveDPI { get; set; }
	}
}

namespace TouchScript.Events {
	public class GestureStateChangeEventArgs : EventArgs {
		public TouchScript.Gestures.Gesture.GestureState State { get; private set; }
		public TouchScript.Gestures.Gesture.GestureState PreviousState { get; private set; }

		public GestureStateChangeEventArgs(TouchScript.Gestures.Gesture.GestureState state, TouchScript.Gestures.Gesture.GestureState previousState) {
			State = state;
			PreviousState = previousState;
		}
	}
}

namespace TouchScript.Gestures {
	public class Gesture : MonoBehaviour {
		public enum GestureState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized }

		GestureState state;

		public event EventHandler<TouchScript.Events.GestureStateChangeEventArgs> StateChanged;

		public GestureState State {
			get { return state; }
			set {
				GestureState previous = state;
				state = value;
				if (StateChanged != null) StateChanged(this, new TouchScript.Events.GestureStateChangeEventArgs(value, previous));
			}
		}
	}

	public class PressGesture : Gesture {
	}

	public class ReleaseGesture : Gesture {
	}
}
