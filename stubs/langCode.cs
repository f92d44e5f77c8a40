// Stand-in for loginManagerUtils.langCode of the larger program: the languages that
// LoginMgrUtils' language table names.
namespace loginManagerUtils
{
    public enum langCode
    {
        LANG_EN_US,
        LANG_JP,
        LANG_FR_FR,
        LANG_ZH_TW,
        LANG_ZH_CN,
        LANG_CS_CZ,
        LANG_DE_DE,
        LANG_ES_ES,
        LANG_PL_PL,
        LANG_IT_IT,
        LANG_RU_RU,
        LANG_KO_KR,
        LANG_PT_BR,
        LANG_TR_TR,
        LANG_NL_NL,
    }
}
