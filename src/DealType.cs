/*
 * Pairs each deal category with the badge sprites coupons use for it; coupon integers match this
 * enum's order.
 */
using UnityEngine;

[System.Serializable]
public class DealType
{
    public enum DealTypeEnum
    {
        NoDeal,
        MegaDeal,
        DealOfTheDay,
        EndingSoon,
        DepositNow,
        BumperOffer,
        HotDeal
    }
    public DealTypeEnum dealType;
    public Sprite dealTypeSprite, dealTypeSquareSprite;
}
