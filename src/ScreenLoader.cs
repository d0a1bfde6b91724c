/*
 * Manages UI screens placed on ordered layers. SpawnScreen looks a prefab up by id, clears its
 * layer and every layer above it, instantiates a copy under the matching layer transform and
 * records it in spawnedScreens. Escape, and on WebGL also Tab and Enter, are forwarded by message
 * to the topmost live screen, which is found by sorting the spawned entries by layer. Each
 * destroyed entry is reported through the virtual OnScreenDestroyed hook. Escape with no screen
 * open goes to the virtual OnClickedOnBackButton, so subclasses react there.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenLoader : ClickListner
{
    /// <summary>
    /// Parent transforms indexed by the integer value of ScreenLayer; the array length also bounds
    /// how many layers DestroyAllTopLayerScreens clears.
    /// </summary>
    public Transform[] screenLayers;
    [SerializeField] private List<Screens> screensPrefabs;
    [SerializeField] private Canvas canvas;
    /// <summary>
    /// Entries are clones whose screen field holds the live instance; an entry whose object was
    /// destroyed elsewhere compares equal to null until it is purged.
    /// </summary>
    private List<Screens> spawnedScreens = new List<Screens>();

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickOnBack();
        }
        else if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                OnClickTab();
        }
        else if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                OnClickEnter();
        }
    }

    private void OnClickOnBack()
    {
        GameObject topLayerScreen = GetTopLayerScreen();
        if (topLayerScreen != null)
        {
            // SendMessage with default options logs an error if no component on the screen has
            // this method.
            topLayerScreen.SendMessage("OnClickOnBackButton");
        }
        else
        {
            OnClickedOnBackButton();
        }
    }

    private void OnClickTab()
    {
        GameObject topLayerScreen = GetTopLayerScreen();
        if (topLayerScreen != null)
        {
            topLayerScreen.SendMessage("OnTabKeyDown");
        }
    }

    private void OnClickEnter()
    {
        GameObject topLayerScreen = GetTopLayerScreen();
        if (topLayerScreen != null)
        {
            topLayerScreen.SendMessage("OnEnterKeyDown");
        }
    }

    public virtual void OnClickedOnBackButton()
    {
    }

    public Canvas GetCanvas()
    {
        return canvas;
    }

    public void LoadScreenPrefabs(List<Screens> screenPrefabs)
    {
        screensPrefabs = screenPrefabs;
    }

    private bool IsScreenActive(int id)
    {
        for (var i = 0; i < spawnedScreens.Count; i++)
        {
            if (spawnedScreens[i].id == id)
            {
                return true;
            }
        }

        return false;
    }

    private void RemoveEmptyScreen()
    {
        for (var i = 0; i < spawnedScreens.Count; i++)
        {
            if (spawnedScreens[i].screen == null)
            {
                // Stepping back after removal makes sure the element shifted into slot i is still
                // checked.
                spawnedScreens.RemoveAt(i);
                i--;
            }
        }
    }

    public void SpawnScreen(int id, object[] objectData, GameInstance gameInstances = null)
    {
        RemoveEmptyScreen();
        // Any recorded entry with this id counts, so spawning a screen that is already open does
        // nothing and its parameters are not replaced.
        if (IsScreenActive(id)) return;
        ScreenParameters parameterToPass = null;
        // Object data takes precedence, a bare game instance is wrapped on its own, and with
        // neither no parameters are set.
        if (objectData != null)
            parameterToPass = UtilityScript.CreateParameterObject(objectData, gameInstances);
        else if (gameInstances != null)
            parameterToPass = new ScreenParameters(gameInstances);

        Screens screenToSpawn =
            screensPrefabs.Find(o => o.id == id);
        var checkValue = CheckSpawnedScreens(screenToSpawn);
        // Clears the target layer and all layers above it before the range check below. For
        // example, spawning on layer 1 with four layer transforms destroys layers 1, 2 and 3.
        DestroyAllTopLayerScreens(screenToSpawn.layer);
        if (checkValue == 1)
            return;
        if (checkValue == 2)
            DestroyScreen(screenToSpawn.layer);
        var layerIndex = (int) screenToSpawn.layer;
        // An out-of-range layer spawns nothing, although the screens above it were already
        // destroyed.
        if (layerIndex >= 0 && layerIndex < screenLayers.Length)
        {
            // Cloning leaves the prefab entry in screensPrefabs untouched while the clone's screen
            // field is replaced by the instance.
            var screenToInstantiate = screenToSpawn.Clone();
            screenToInstantiate.screen = Instantiate(screenToSpawn.screen, screenLayers[layerIndex]);
            if (parameterToPass != null)
            {
                var parameterHolder = screenToInstantiate.screen.GetComponent<ParametersHolder>();
                if (parameterHolder != null)
                {
                    parameterHolder.SetParameters(parameterToPass);
                }
            }

            spawnedScreens.Add(screenToInstantiate);
        }
    }

    /// <summary>
    /// Returns 1 when a live screen with the same id is on the layer, otherwise 2 when any other
    /// screen is there, otherwise 0; dead entries with the same id are removed along the way.
    /// </summary>
    private int CheckSpawnedScreens(Screens screenObject)
    {
        var isSameScreenOnLayer = false;
        var isOtherScreenOnLayer = false;
        for (var i = 0; i < spawnedScreens.Count; i++)
        {
            if (spawnedScreens[i].layer == screenObject.layer)
            {
                if (spawnedScreens[i].id == screenObject.id)
                {
                    if (spawnedScreens[i].screen != null)
                    {
                        isSameScreenOnLayer = true;
                    }
                    else
                    {
                        spawnedScreens.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    isOtherScreenOnLayer = true;
                }

                if (isSameScreenOnLayer && isOtherScreenOnLayer) break;
            }
        }

        if (isSameScreenOnLayer) return 1;
        if (isOtherScreenOnLayer) return 2;
        return 0;
    }

    private void DestroyAllTopLayerScreens(ScreenLayer layer)
    {
        for (int index = (int) layer; index < screenLayers.Length; index++)
        {
            DestroyScreen((ScreenLayer) index);
        }
    }

    public void DestroyScreen(int id)
    {
        for (var i = 0; i < spawnedScreens.Count; i++)
        {
            if (spawnedScreens[i].id == id)
            {
                Destroy(spawnedScreens[i].screen);
                // Unity destroys the object only at the end of the frame, so it still exists while
                // the hook runs.
                OnScreenDestroyed(spawnedScreens[i].id);
                spawnedScreens.RemoveAt(i);
                i--;
            }
        }
    }

    public void DestroyScreen(ScreenLayer screenLayer)
    {
        for (var i = 0; i < spawnedScreens.Count; i++)
        {
            if (spawnedScreens[i].layer == screenLayer)
            {
                Destroy(spawnedScreens[i].screen);
                OnScreenDestroyed(spawnedScreens[i].id);
                spawnedScreens.RemoveAt(i);
                i--;
            }
        }
    }

    public GameObject GetTopLayerScreen()
    {
        // OrderBy is a stable sort, so within the highest layer the most recently added entry
        // comes last and is returned.
        List<Screens> spawnedScreensTemp = spawnedScreens.OrderBy(o => (int) o.layer).ToList();

        for (int i = spawnedScreensTemp.Count - 1; i >= 0; i--)
        {
            if (spawnedScreensTemp[i].screen != null)
            {
                return spawnedScreensTemp[i].screen;
            }
        }

        return null;
    }

    /// <summary>
    /// Runs the same search as GetTopLayerScreen but skips the given id, and returns -1 when no
    /// other live screen is open.
    /// </summary>
    public int GetTopLayerScreenId(int screenWhichIsDestroyed)
    {
        List<Screens> spawnedScreensTemp = spawnedScreens.OrderBy(o => (int) o.layer).ToList();

        for (int i = spawnedScreensTemp.Count - 1; i >= 0; i--)
        {
            if (spawnedScreensTemp[i].screen != null && spawnedScreensTemp[i].id != screenWhichIsDestroyed)
            {
                return spawnedScreensTemp[i].id;
            }
        }

        return -1;
    }

    public virtual void OnScreenDestroyed(int screenId)
    {
    }

    public override void OnClickOnButton(ClickEvents eventType)
    {
    }
}
