using UnityEngine;
using System.Collections.Generic;

namespace Helper {
	/// <summary>
	/// This is a standard display console with additional options like collapsing similar messages.
	/// </summary>
	public class Console : MonoBehaviour {
        /// <summary>
        /// The margin between the bounds of the window and the screen.
        /// </summary>
        private const uint MARGIN = 20;
		/// <summary>
		/// Class to hold one console message.
		/// </summary>
		private class ConsoleMessage {
			/// <summary>
			/// The type of the log message used to deside which color it should be displayed.
			/// </summary>
			private LogType m_logType;
			/// <summary>
			/// The message.
			/// </summary>
			private string m_message;
			/// <summary>
			/// The stack trace.
			/// </summary>
			private string m_stackTrace;
			
			/// <summary>
			/// Default constructor.
			/// </summary>
			/// <remarks>Needed for the Equals comparer.</remarks>
			public ConsoleMessage() {}
			/// <summary>
			/// Initializes a new instance of the <see cref="Helper.Console+ConsoleMessage"/> class with the specified message, stack trace and log type.
			/// </summary>
			/// <param name="message">The message.</param>
			/// <param name="stackTrace">The stack trace.</param>
			/// <param name="logType">The log type.</param>
			public ConsoleMessage( string message, string stackTrace, LogType logType ) {
				m_message = message;
				m_stackTrace = stackTrace;
				m_logType = logType;
			}
			/// <summary>
			/// Gets the message.
			/// </summary>
			/// <value>The message.</value>
			public string Message {
				get { return m_message; }
			}
			/// <summary>
			/// Gets the stack trace.
			/// </summary>
			/// <value>The stack trace.</value>
			public string StackTrace {
				get { return m_stackTrace; }
			}
			/// <summary>
			/// Gets the type of the log.
			/// </summary>
			/// <value>The type of the log.</value>
			public LogType LogType {
				get { return m_logType; }
			}
		}
		
		/// <summary>
		/// A comparer used to compare messages.
		/// </summary>
		private class ConsoleMessageComparer : EqualityComparer<ConsoleMessage> {
			/// <summary>
			/// Determines whether the specified messages are equal.
			/// </summary>
			/// <param name="message1">The first message.</param>
			/// <param name="message2">The second message.</param>
			/// <returns>true if the specified messages are equal, otherwise false.</returns>
			public override bool Equals( ConsoleMessage message1, ConsoleMessage message2 ) {
				if( message1.LogType != message2.LogType )
					return false;

				if( message1.StackTrace == message2.StackTrace && message1.Message == message2.Message )
					return true;

				return false;
			}

			/// <summary>
			/// Gets the hash code of a message.
			/// </summary>
			/// <param name="message">The message.</param>
			/// <returns>The hash code.</returns>
			public override int GetHashCode( ConsoleMessage message ) {
	            int hash = 13;
	            hash = (hash * 7) + message.Message.GetHashCode();
	            hash = (hash * 7) + message.StackTrace.GetHashCode();
                hash = (hash * 7) + message.LogType.GetHashCode();
	            return hash;
			}
		}

		[SerializeField]
		private bool m_deepDebug;
		[SerializeField]
		private KeyCode m_key;
		/// <summary>
		/// Toggle flag to display or hide the console. This is toggled by left clicking the console button.
		/// </summary>
		private bool m_displayConsole;
		/// <summary>
		/// Toggle flag to display all log messages as one message preceded by the number of similar messages or multiple instances of the same message.
		/// </summary>
		private bool m_collapseSameEntries;
		/// <summary>
		/// The current scroll position.
		/// </summary>
		private Vector2 m_scrollPos;
		/// <summary>
		/// The console window bounds.
		/// </summary>
		private Rect m_windowSize;
		/// <summary>
		/// The content of the clear button.
		/// </summary>
		private GUIContent m_clearLabel;
		/// <summary>
		/// The content of the collapse toggle.
		/// </summary>
		private GUIContent m_collapseLabel;
		/// <summary>
		/// The content of the console open/close button.
		/// </summary>
		private GUIContent m_console;
		/// <summary>
		/// Contains all log messages.
		/// </summary>
		private List< ConsoleMessage > m_consoleEntries;
		/// <summary>
		/// Used for collapsing similar messages. Stores a message and the number of duplicates.
		/// </summary>
		private Dictionary< ConsoleMessage, uint > m_numberOfSameEntries;
		
		/// <summary>
		/// Toggles between displaying the console and hiding it.
		/// </summary>
		private void ToggleConsole( ) {
			m_displayConsole = !m_displayConsole;
			m_console.text = m_displayConsole ? "Close" : "Open";
		}
		
		/// <summary>
		/// The console window.
		/// </summary>
		/// <param name="windowID">The id of the console window. Not Used.</param>
		private void ConsoleWindow( int windowID ) {
			m_scrollPos = GUILayout.BeginScrollView( m_scrollPos );
			if( m_collapseSameEntries ) {
				foreach( KeyValuePair< ConsoleMessage, uint > pair in m_numberOfSameEntries ) {
					ConsoleMessage consoleMessage = pair.Key;
					switch( consoleMessage.LogType ) {
					case LogType.Error:
					case LogType.Exception:
						GUI.contentColor = Color.red;
						break;
					case LogType.Warning:
						GUI.contentColor = Color.yellow;
						break;
					default:
						GUI.contentColor = Color.white;
						break;
					}
					GUILayout.BeginHorizontal( );
					GUILayout.Label( consoleMessage.Message + ( m_deepDebug ? "\n" + consoleMessage.StackTrace : string.Empty ), GUILayout.MinWidth( m_windowSize.width - 100 ) );
					GUILayout.Box( pair.Value.ToString( ), GUILayout.MaxWidth( 100 ) );
					GUILayout.EndHorizontal( );
				}
			} else {
				foreach( ConsoleMessage consoleMessage in m_consoleEntries ) {
					switch( consoleMessage.LogType ) {
					case LogType.Error:
					case LogType.Exception:
						GUI.contentColor = Color.red;
						break;
					case LogType.Warning:
						GUI.contentColor = Color.yellow;
						break;
					default:
						GUI.contentColor = Color.white;
						break;
					}
					GUILayout.Label( consoleMessage.Message );
				}
			}
			GUI.contentColor = Color.white;
			GUILayout.EndScrollView( );
			
			GUILayout.BeginHorizontal( );
			if(GUILayout.Button(m_clearLabel)) {
				m_consoleEntries.Clear( );
				m_numberOfSameEntries.Clear( );
			}
			m_collapseSameEntries = GUILayout.Toggle( m_collapseSameEntries, m_collapseLabel, GUILayout.ExpandWidth( false ) );
			GUILayout.EndHorizontal( );

			GUI.DragWindow( new Rect( 0, 0, 10000, 20 ) );
		}
		
		/// <summary>
		/// Handles the logs by adding them to the console.
		/// </summary>
		/// <param name="message">The log message.</param>
		/// <param name="stackTrace">The stacktrace of the log.</param>
		/// <param name="type">The type of the log.</param>
		private void HandleLog( string message, string stackTrace, LogType type ) {
			ConsoleMessage consoleMessage = new ConsoleMessage( message, stackTrace, type );
			m_consoleEntries.Add( consoleMessage );
			if( !m_numberOfSameEntries.ContainsKey( consoleMessage ) )
				m_numberOfSameEntries.Add( consoleMessage, 1 );
			else
				m_numberOfSameEntries[ consoleMessage ]++;
		}

		private void OnEnable( ) {
			Application.RegisterLogCallback( HandleLog );
		}

		private void OnDisable( ) {
			Application.RegisterLogCallback( null );
		}
		
		/// <summary>
		/// Awake is called when the script instance is being loaded. So we need to initialize our variables here.
		/// </summary>
		private void Awake( ) {
			m_windowSize = new Rect( MARGIN, MARGIN, Screen.width - 2 * MARGIN, Screen.height - 2 * MARGIN );
			m_console = new GUIContent( "Open", "Open or close the console." );
			m_clearLabel = new GUIContent( "Clear", "Clear the console." );
			m_collapseLabel = new GUIContent( "Collapse", "Hide repeated messages." );
			m_consoleEntries = new List< ConsoleMessage >( );
			m_numberOfSameEntries = new Dictionary< ConsoleMessage, uint >( new ConsoleMessageComparer( ) );
			m_collapseSameEntries = true;
		}

		private void Update( ) {
			if( Input.GetKeyDown( m_key ) ) {
				ToggleConsole( );
			}
		}
		
		/// <summary>
		/// Displays the window and it's contents.
		/// </summary>
		private void OnGUI( ) {
			if( GUILayout.Button( m_console ) ) {
				ToggleConsole( );
			}
			
			if( m_displayConsole ) {
				m_windowSize = GUILayout.Window( 0, m_windowSize, ConsoleWindow, "Console" );
			}
		}
	}
}
