/// <summary>
/// Spine clips of the prop cards, played by name. None, Null and Die are not clips of the props.
/// </summary>
public enum AnimClip
{
    None,
    Null,
    Die,
    SecondAppear,
    SecondDisappear,
    SecondMoveODisappear,
    MatchMaleIdle,
    MatchFemaleIdle,
    MatchMakeLove,
    SecondMatchFrontAppear,
    SecondMatchFrontEliminate,
    SecondMatchBackIdle,
    SecondMatchBackEliminate,
    CardUp_in,
    CardUp_spin,
    CardDown_in,
    CardDown_spin,
    AlmightyAppear,
}
