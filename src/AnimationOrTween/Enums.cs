namespace AnimationOrTween
{
	/// <summary>
	/// How will the animation be played: forward or in reverse?
	/// </summary>
	
	public enum Direction { Reverse = -1, Toggle, Forward, }
	
	/// <summary>
	/// What to do if the tweener is disabled?
	/// </summary>
	
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable, DisableAfterForward, }
	
	/// <summary>
	/// What to do if the animated object is currently disabled?
	/// </summary>

	public enum EnableCondition { DoNothing = 0, EnableThenPlay, }
}
