/*
 * One editor-made asset lists the prefabs for each part of the app: main menu screens, in-game
 * screens, game scenes, registration screens, sounds, common popups and emoji sprites. The static
 * Prefabs property loads it from Resources on first use and caches it, so all callers share one
 * instance. Each screen group turns its serialized entries into a list of Screens or GameScenes
 * keyed by the entry's enum value cast to int. Screen loaders then spawn and destroy screens by
 * that int. RemoveEmptyEntries prunes bad entries from three of the groups.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "Prefab Container", menuName = "Scriptables/Prefab Container")]
public class PrefabsContainer : ScriptableObject
{
    public MainMenu mainMenu;
    public InGame inGame;
    public GamesScene gameScene;
    public Registration registration;
    public SoundData soundData;
    public CommonPrefabs common;
    [SerializeField]
    List<Sprite> emojiSprites;
    static PrefabsContainer _prefabContainer;

    /// <summary>
    /// The asset is found by the path "Scriptables/Prefab_Container". If it is missing, every call
    /// returns null and tries the load again.
    /// </summary>
    public static PrefabsContainer Prefabs
    {
        get
        {
            if (_prefabContainer == null)
            {
                _prefabContainer = Resources.Load<PrefabsContainer>("Scriptables/Prefab_Container");
            }
            return _prefabContainer;
        }
    }

    public Sprite GetSpriteByName(string spriteName)
    {
        // Gives null when the sprite list is null or when no sprite has that exact name. When
        // names repeat, the first match in list order wins.
        return emojiSprites?.Where(o => o.name == spriteName).FirstOrDefault();
    } // End of GetSpriteByName

    /// <summary>
    /// Call this method to remove entries which are
    /// either null or contains null gameobject
    /// </summary>
    public void RemoveEmptyEntries()
    {
        // Only the main menu, in-game and registration lists are pruned. The game scene list,
        // sound data and common prefabs stay as they are.
        if (mainMenu != null) mainMenu.RemoveEmptyEntries();
        if (inGame != null) inGame.RemoveEmptyEntries();
        if (registration != null) registration.RemoveEmptyEntries();
    }   // End of RemoveEmptyEntries

    [System.Serializable]
    public class GamesScene
    {
        [SerializeField]
        List<Prefabs> _prefabs = new List<Prefabs>();
        /// <summary>
        /// Each entry's scene enum becomes an int id in the returned list, and the list keeps the
        /// inspector order.
        /// </summary>
        public List<GameScenes> GetPrefabsAsScenen()
        {
            List<GameScenes> list = new List<GameScenes>();
            for (int i = 0; i < _prefabs.Count; i++)
            {
                list.Add(new GameScenes((int)_prefabs[i].type, _prefabs[i].prefab));
            }
            return list;
        }   // End of GetPrefabsAsScenen

        [System.Serializable]
        public class Prefabs
        {
            public GameObject prefab;
            public GameConstants.ScreenName.Scenes type;

        }   // End of Prefabs
    }   // End of GamesScene

    [System.Serializable]
    public class MainMenu
    {
        [SerializeField]
        ChildPrefabs _childPrefabs;

        /// <summary>
        /// Gives all the prefabs attached to this container as list. 
        /// Use <see cref="ChildPrefab"/> for accesing child prefabs
        /// </summary>
        /// <returns> a list containing all prefabs</returns>
        public List<Screens> GetPrefabsAsScreen()
        {
            List<Screens> list = new List<Screens>();
            // _prefabs is declared further down the class. The enum value of each entry's type,
            // cast to int, is the id that RegistrationManager-style loaders pass to SpawnScreen
            // and DestroyScreen.
            for (int i = 0; i < _prefabs.Count; i++)
            {
                list.Add( new Screens((int)_prefabs[i].type, _prefabs[i].prefab,_prefabs[i].layer));
            }
            return list;
        }   // End of GetPrefabsAsScreen

        public void RemoveEmptyEntries()
        {
            // An entry is dropped when it is null or its prefab reference is empty.
            if (_prefabs != null && _prefabs.Count > 0)
            {
                for (int i = 0; i < _prefabs.Count; i++)
                {
                    if (_prefabs[i] == null || _prefabs[i].prefab == null)
                    {
                        _prefabs.RemoveAt(i);
                        // Stepping back keeps the index on the element that slid into the removed
                        // slot. For [A, null, null, B], i=1 removes the first null, i goes back to
                        // 0 and then up to 1, and the second null is removed as well, leaving [A,
                        // B]. Without the step back, the second null would be skipped.
                        i--;
                    }
                }
            }
        }   // End of RemoveEmptyEntries

        /// <summary>
        /// Child prefabs are parts that are placed inside screens; they are not registered as
        /// screens.
        /// </summary>
        public ChildPrefabs ChildPrefab
        {
            get { return _childPrefabs; }
        }   // End of ChildPrefab

        [SerializeField]
        List<Prefabs> _prefabs = new List<Prefabs>();

        [System.Serializable]
        public class ChildPrefabs
        {
            public GameObject room, tournamentPanel, tournamentDetail, tournamentStructure;
        }

        [System.Serializable]
        public class Prefabs
        {
            public GameObject prefab;
            /// <summary>
            /// The type enum picks the screen id, and the layer is handed on to each Screens
            /// object.
            /// </summary>
            public GameConstants.ScreenName.MainMenu type;
            public ScreenLayer layer;
        }   // End of OBJECT
    }   // End of CLASS

    [System.Serializable]
    public class InGame
    {
        [SerializeField]
        ChildPrefabs _childPrefabs;

        /// <summary>
        /// Gives all the prefabs attached to this container as list. 
        /// Use <see cref="ChildPrefab"/> for accesing child prefabs
        /// </summary>
        /// <returns> a list containing all prefabs</returns>
        public List<Screens> GetPrefabsAsScreen()
        {
            List<Screens> list = new List<Screens>();
            for (int i = 0; i < _prefabs.Count; i++)
            {
                // The same conversion as in MainMenu, keyed by the in-game screen enum.
                list.Add(new Screens((int)_prefabs[i].type, _prefabs[i].prefab, _prefabs[i].layer));
            }
            return list;
        }   // End of GetPrefabsAsScreen

        public void RemoveEmptyEntries()
        {
            if (_prefabs != null && _prefabs.Count > 0)
            {
                for (int i = 0; i < _prefabs.Count; i++)
                {
                    // The same in-place pruning as in MainMenu: the index steps back after each
                    // removal so adjacent bad entries are all removed.
                    if (_prefabs[i] == null || _prefabs[i].prefab == null)
                    {
                        _prefabs.RemoveAt(i);
                        i--;
                    }
                }
            }
        }   // End of RemoveEmptyEntries

        public ChildPrefabs ChildPrefab
        {
            get { return _childPrefabs; }
        }   // End of ChildPrefab

        [System.Serializable]
        public class ChildPrefabs
        {

            /// <summary>
            /// These references are only read through ChildPrefab; they are never listed as
            /// screens.
            /// </summary>
            public GameObject player, card, cardGroupStrip;
            public ResultPrefabs result;

            public GameObject openDeckPlayer;
            [System.Serializable]
            public class ResultPrefabs
            {
                public GameObject playerUI;
            }   // End of ResultPrefabs
            public GameObject addRoom, runningGames, EmojiPrefab, ChatMessage, DropPanel, TournamentFilter;
        }   // End of CLASS

        [SerializeField]
        List<Prefabs> _prefabs = new List<Prefabs>();
        [System.Serializable]
        public class Prefabs
        {
            public GameObject prefab;
            public GameConstants.ScreenName.InGame type;
            public ScreenLayer layer;
        }   // End of OBJECT
    }   // End of CLASS

   [System.Serializable]
    public class Registration
    {
        [SerializeField]
        List<Prefabs> _prefabs = new List<Prefabs>();
        /// <summary>
        /// RegistrationManager.Start passes this list to LoadScreenPrefabs, so these are the
        /// screens it can spawn by id.
        /// </summary>
        public List<Screens> GetPrefabsAsScreen()
        {
            List<Screens> list = new List<Screens>();
            for (int i = 0; i < _prefabs.Count; i++)
            {
                list.Add(new Screens((int)_prefabs[i].type, _prefabs[i].prefab,_prefabs[i].layer));
            }
            return list;
        }   // End of GetPrefabsAsScreen
        
        public void RemoveEmptyEntries()
        {
            if (_prefabs != null && _prefabs.Count > 0)
            {
                for (int i = 0; i < _prefabs.Count; i++)
                {
                    if (_prefabs[i] == null || _prefabs[i].prefab == null)
                    {
                        // After a removal, the next element moves into slot i, which is why i is
                        // decremented before the loop advances.
                        _prefabs.RemoveAt(i);
                        i--;
                    }
                }
            }
        }   // End of RemoveEmptyEntries

        [System.Serializable]
        public class Prefabs
        {
            public GameObject prefab;
            public GameConstants.ScreenName.Registration type;
            public ScreenLayer layer;
        }   // End of OBJECT
    }   // End of CLASS
    [System.Serializable]
    public class SoundData
    {
        /// <summary>
        /// Each sound is a GameObject prefab, not an audio clip.
        /// </summary>
        public GameObject click;
        public GameObject cardPick;
        public GameObject cardShuffle;
        public GameObject TurnStart;
        public GameObject timeEnd;
    }
    [System.Serializable]
    public class CommonPrefabs
    {
        /// <summary>
        /// Shared popup prefabs that do not belong to any single screen group.
        /// </summary>
        public GameObject ChooseImage;
        public GameObject PopupPanel;
    }
}   // End of PREFAB
