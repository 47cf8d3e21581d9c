/*
 * Shop catalogue data split into a hard-currency section, whose items carry a price, and a
 * soft-currency section, whose items carry requiredCoins and sometimes requiredLevel. The types
 * hold data only, with no behaviour. Every section, list and nested model is null until assigned,
 * so readers must handle missing parts. Names such as AvatarModel and ExperienceAcceleratorModel
 * appear in both sections as distinct nested types with different fields.
 */
using System.Collections.Generic;

namespace Sysavan.Domain.Shops
{
    public class Shop
    {
        public HardCurrencyShopModel hardCurrencyShop { get; set; }
        public SoftCurrencyShopModel softCurrencyShop { get; set; }

        /// <summary>
        /// Explicit parameterless constructor that initialises nothing, so both sections stay null.
        /// </summary>
        public Shop() { }

        public class HardCurrencyShopModel
        {
            /// <summary>
            /// All six lists start null rather than empty.
            /// </summary>
            public List<AvatarModel> avatars { get; set; }

            public List<CoinModel> coins { get; set; }

            public List<EnergyModel> energies { get; set; }

            public List<PackModel> packs { get; set; }

            public List<StickerPackModel> stickers { get; set; }

            public List<VipModel> vips { get; set; }

            public class AvatarModel
            {
                /// <summary>
                /// arrangement, discountPercent and groupId are nullable, so an absent value stays
                /// null instead of zero.
                /// </summary>
                public int? arrangement { get; set; }
                public string avatarPartIds { get; set; }
                public float? discountPercent { get; set; }
                public int? groupId { get; set; }
                public int id { get; set; }
                public bool oneTimeOffer { get; set; }
                public int price { get; set; }
            }

            /// <summary>
            /// CoinModel and EnergyModel have identical fields: amount, pictureId and price
            /// alongside the shared offer fields.
            /// </summary>
            public class CoinModel
            {
                public int amount { get; set; }
                public int? arrangement { get; set; }
                public float? discountPercent { get; set; }
                public int id { get; set; }
                public bool oneTimeOffer { get; set; }
                public int pictureId { get; set; }
                public int price { get; set; }
            }

            public class EnergyModel
            {
                public int amount { get; set; }
                public int? arrangement { get; set; }
                public float? discountPercent { get; set; }
                public int id { get; set; }
                public bool oneTimeOffer { get; set; }
                public int pictureId { get; set; }
                public int price { get; set; }
            }

            public class ExperienceAcceleratorModel
            {
                public int? arrangement { get; set; }
                public float? discountPercent { get; set; }
                public float factor { get; set; }
                public int id { get; set; }
                public int numberOfDays { get; set; }
                public bool oneTimeOffer { get; set; }
                public int price { get; set; }
            }

            public class PackModel
            {
                /// <summary>
                /// Nullable like coins and energies, so a pack may leave any of them unset.
                /// </summary>
                public AcceleratorModel accelerator { get; set; }
                public int? arrangement { get; set; }
                public string avatarParts { get; set; }
                public int? coins { get; set; }
                public float? discountPercent { get; set; }
                public int? energies { get; set; }

                /// <summary>
                ///     One time buying.
                /// </summary>
                public bool oneTimeOffer { get; set; }

                public int price { get; set; }
                public int requiredLevel { get; set; }

                public class AcceleratorModel
                {
                    /// <summary>
                    /// factor is an int here, while both ExperienceAcceleratorModel types use
                    /// float.
                    /// </summary>
                    public int factor { get; set; }
                    public int NumberOfDays { get; set; }
                }
            }

            public class StickerPackModel
            {
                public int? arrangement { get; set; }
                public float? discountPercent { get; set; }
                public int id { get; set; }

                /// <summary>
                ///     One time buying.
                /// </summary>
                public bool oneTimeOffer { get; set; }

                /// <summary>
                /// Carries packId as a separate integer from id.
                /// </summary>
                public int packId { get; set; }
                public int price { get; set; }
            }

            /// <summary>
            /// Unlike the other hard-currency models, VipModel has no discountPercent.
            /// </summary>
            public class VipModel
            {
                public int? arrangement { get; set; }
                public int id { get; set; }
                public int numberOfDays { get; set; }
                public bool oneTimeOffer { get; set; }
                public int pictureId { get; set; }
                public int price { get; set; }
            }
        }

        public class SoftCurrencyShopModel
        {
            /// <summary>
            /// Both lists start null rather than empty.
            /// </summary>
            public List<AvatarModel> avatars { get; set; }

            public List<ExperienceAcceleratorModel> experienceAccelerators { get; set; }

            /// <summary>
            /// Distinct from HardCurrencyShopModel.AvatarModel: priced by requiredCoins and
            /// requiredLevel instead of price, with no discountPercent or oneTimeOffer.
            /// </summary>
            public class AvatarModel
            {
                public int? arrangement { get; set; }
                public string avatarPartIds { get; set; }
                public int? groupId { get; set; }
                public int id { get; set; }
                public int requiredCoins { get; set; }
                public int requiredLevel { get; set; }
            }

            /// <summary>
            /// Soft-currency counterpart of the hard-currency ExperienceAcceleratorModel, with
            /// requiredCoins in place of the price, discount and offer fields.
            /// </summary>
            public class ExperienceAcceleratorModel
            {
                public int? arrangement { get; set; }
                public float factor { get; set; }
                public int id { get; set; }
                public int numberOfDays { get; set; }
                public int requiredCoins { get; set; }
            }
        }
    }
}
