/*
 * Holds one ScreenParameters object for screen scripts to read in Start; a later SetParameters
 * replaces it.
 */
using UnityEngine;

public class ParametersHolder : MonoBehaviour
{
    private ScreenParameters _parameters;

    public void SetParameters(ScreenParameters parameters)
    {
        _parameters = parameters;
    }

    public ScreenParameters GetParameters()
    {
        return _parameters;
    }
}
