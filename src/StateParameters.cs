/*
 * Holds the success callback and source event name passed into the state-selection screen, plus
 * stored detail strings.
 */
using System;

public class StateParameters {
    public Action successCallBack;
    public string m_stateOnPan;
    public string m_fullName;
    public string m_email;
    public string ComingFromEvent;
    public StateParameters(Action m_callBack)
    {
        successCallBack = m_callBack;
    }

    public StateParameters()
    {
    }
}
