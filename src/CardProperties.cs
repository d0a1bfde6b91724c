/*
 * A single editor-made asset holds the card colours, the strip colours and the card icon sprites.
 * The static property loads it from Resources at "Scriptables/Card_Properties" on first use and
 * caches it in a static field, so every caller shares one instance. The nested serializable
 * classes only group these values in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Card Properties", menuName = "Scriptables/Card Properties")]
public class CardProperties : ScriptableObject
{
    public CardStripsColor cardStripsColor;
    public CardIconSprites cardIconSprites;
    public CardColor cardColor;

    static CardProperties _cardProperties;
    public static CardProperties GetCardProperties
    {
        get
        {
            // If no asset exists at that path, Load returns null and nothing is cached, so each
            // later call tries the load again.
            if (_cardProperties == null)
            {
                _cardProperties = Resources.Load<CardProperties>("Scriptables/Card_Properties");
            }
            return _cardProperties;
        }
    }   // End of GetCardProperties

    [System.Serializable]
    public class CardColor
    {
        public Color wildJokerColor, normalCardColor, redColor, blackColor;
    }

    [System.Serializable]
    public class CardStripsColor
    {
        public Color YELLOW, BLUE, GREEN, RED;
    }

    [System.Serializable]
    public class CardIconSprites
    {
        public Sprite king, queen, jack, joker, club, diamond, spade, heart, backCardSprite, frontSideSprite;
    }
}   // End of CLASS
