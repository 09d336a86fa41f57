// Stands in for GoKit's GoEaseType and GoLoopType: the easing curves and loop kinds a tween can use.
public enum GoEaseType
{
	Linear,
	SineIn, SineOut, SineInOut,
	QuadIn, QuadOut, QuadInOut, EaseInOutQuad,
	CubicIn, CubicOut, CubicInOut,
	QuintIn, QuintOut,
	ExpoOut,
	CircOut,
	BackIn, BackOut,
	BounceOut,
	Punch
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}
