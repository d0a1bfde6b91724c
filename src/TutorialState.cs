/// <summary>
/// Tutorial steps in the order TutorialScript's flow takes them. The tutorial view's panels are
/// indexed by these values, and GroupInfo must stay below Discard2 and Discard2Info above it
/// (the Discard2 hint loop stops once tutorialState > Discard2). Declare + 1 is the end sentinel.
/// </summary>
public enum TutorialState
{
    Info,
    Discard,
    Grouping,
    Group,
    GroupInfo,
    Pickup,
    Grouping2,
    Discard2,
    Discard2Info,
    Discard2Click,
    AdamDiscard,
    Show,
    Grouping3,
    Show2,
    Show2Info,
    Show2Click,
    Declare
}
