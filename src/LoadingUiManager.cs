using UnityEngine;
using UnityEngine.UI;

public class LoadingUiManager : MonoBehaviour
{
    public Text text;
    // Start is called before the first frame update
    void Start()
    {
        var param = GetComponent<ParametersHolder>().GetParameters();
        // Without parameters, the text keeps what the prefab shows. The first parameter must be a
        // string, or the cast throws.
        if (param != null && param.parameters != null && param.parameters.Length > 0)
        {
            text.text = (string)param.parameters[0];
        }
    }
}
