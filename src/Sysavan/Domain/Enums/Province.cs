/*
 * Names Iran's thirty-one provinces, each with a DisplayName attribute holding its Persian label
 * for display. Values are fixed explicitly from 1 to 31 in English alphabetical order, so a new
 * member can be added without shifting existing numbers. Zero is not a member, so
 * default(Province) or an unset field names no province.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    /// <summary>
    /// Changing a number changes which province an existing integer maps to, so keep each value
    /// paired with its name.
    /// </summary>
    public enum Province
    {
        [DisplayName("البرز")]
        Alborz = 1,
        [DisplayName("اردبیل")]
        Ardabil = 2,
        [DisplayName("آذربایجان شرقی")]
        AzerbaijanEast = 3,
        [DisplayName("آذربایجان غربی")]
        AzerbaijanWest = 4,
        [DisplayName("بوشهر")]
        Bushehr = 5,
        [DisplayName("چهارمحال و بختیاری")]
        ChaharMahaalAndBakhtiari = 6,
        [DisplayName("فارس")]
        Fars = 7,
        [DisplayName("گیلان")]
        Gilan = 8,
        [DisplayName("گلستان")]
        Golestan = 9,
        [DisplayName("همدان")]
        Hamadan = 10,
        [DisplayName("هرمزگان")]
        Hormozgan = 11,
        [DisplayName("ایلام")]
        Ilam = 12,
        [DisplayName("اصفهان")]
        Isfahan = 13,
        [DisplayName("کرمان")]
        Kerman = 14,
        [DisplayName("کرمانشاه")]
        Kermanshah = 15,
        [DisplayName("خراسان شمالی")]
        KhorasanNorth = 16,
        [DisplayName("خراسان رضوی")]
        KhorasanRazavi = 17,
        [DisplayName("خراسان جنوبی")]
        KhorasanSouth = 18,
        [DisplayName("خوزستان")]
        Khuzestan = 19,
        [DisplayName("کهگیلویه و بویراحمد")]
        KohgiluyehAndBoyerAhmad = 20,
        [DisplayName("کردستان")]
        Kurdistan = 21,
        [DisplayName("لرستان")]
        Lorestan = 22,
        [DisplayName("مرکزی")]
        Markazi = 23,
        [DisplayName("مازندران")]
        Mazandaran = 24,
        [DisplayName("قزوین")]
        Qazvin = 25,
        [DisplayName("قم")]
        Qom = 26,
        [DisplayName("سمنان")]
        Semnan = 27,
        [DisplayName("سیستان و بلوچستان")]
        SistanAndBaluchestan = 28,
        [DisplayName("تهران")]
        Tehran = 29,
        [DisplayName("یزد")]
        Yazd = 30,
        [DisplayName("زنجان")]
        Zanjan = 31
    }
}
