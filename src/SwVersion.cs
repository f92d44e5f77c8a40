/*
 * Holds fixed version, branding, add-in identifier and GUID strings as constants, and builds a
 * license key string at run time from an encoded byte table. A private constructor stops instances
 * from being created, so callers use the constants and the one static method directly.
 * Missing-XML-comment warning 1591 is disabled for the whole class and restored after it.
 */
#pragma warning disable 1591

internal class SwVersion
{
    public const string SwCompany = "Tellenix Systèmes SolidWorks Corporation";
    public const string SWCopyright = "© 2020 Tellenix Systèmes SolidWorks Corporation";
    public const string SOLIDWORKS_VERSION_TITLE = "SOLIDWORKS 2020";
    public const string SWTrademark = "";
    public const string SWCulture = "";
    public const string SWAppVersion = "28.2.0.0064";
    public const string SWFileVersion = "28.2.0.0064";

    public const string SolidWorksMajorVersion = "28";
    public const string SolidWorksVersion = "2020";
    public const int SolidWorksMajorVersionNumber = 28;

    public const string SwSocial_Addin = "SwSocial.SwAddin.28";
    public const string SwSocial_Description = "SOLIDWORKS Social 2020";
    public const string SwSocial_Title = "SOLIDWORKS Social 2020";

    public const string SwForum_Addin = "SldForum.SwAddin.28";
    public const string SwForum_Description = "SOLIDWORKS Forum 2020";
    public const string SwForum_Title = "SOLIDWORKS Forum 2020";

    public const string SwXps_Addin = "SwXPS.SwAddin.28";
    public const string SwXps_Title = "SOLIDWORKS XPS Driver 2020";

    public const string SLDXps_GUID = "144be7ca-bbe9-433a-978f-467e8ded683a";
    public const string SLDSocial_GUID = "ef3af683-b2d0-4797-ac05-dce88f318cd9";
    public const string SLDForum_GUID = "184067a7-1e9c-40b7-aadf-bc3561ee03e6";
    public const string PartReviewer_GUID = "4432144f-3ce1-4498-852e-34a72d39e7f6";
    public const string OuterDispProxy_GUID = "164adda3-ea13-46ee-8283-5c2e570a9fb3";
    public const string SwFeedback_SendFeedback_GUID = "659d7e1d-60f7-4c0c-b7c7-e32b9ce35397";
    /// <summary>
    /// CWLite_GUID and CircuitWorksLite_ClassId hold the same value, so changing one without the
    /// other makes them diverge.
    /// </summary>
    public const string CWLite_GUID = "1bd40982-4738-4625-a46e-431e2179ad97";
    public const string CircuitWorks_Main_GUID = "de231369-f338-4851-8842-37c67f493077";
    public const string CircuitWorks_ICwSwAddin_GUID = "0eeaf42d-7e23-413d-8afb-c387aa8657a2";
    public const string CircuitWorks_Tree_GUID = "8baa9f0f-e266-45e4-8f72-d29450c15999";

    public const string CircuitWorksLite_ClassId = "1bd40982-4738-4625-a46e-431e2179ad97";
    public const string CircuitWorksLite_InterfaceId = "8dba33a3-caf3-497a-955f-f4656d477b9e";
    public const string CircuitWorksLite_EventsId = "3ca7e9d6-3274-4cd5-a3f1-0dd9f01d9486";

    /// <summary>
    /// Being private, this stops code outside the class from creating instances.
    /// </summary>
    private SwVersion()
    {
    }
    /// <summary>
    /// Each call builds a fresh array, so the in-place XOR below never carries over between calls.
    /// Each byte is XORed with its one-based position: index 0 with 1, index 1 with 2, and so on.
    /// At each odd index, the decoded byte just before it is appended as a char. Only even-index
    /// bytes reach the result, so the 28-byte table yields a 14-character string.
    /// </summary>
    public static string SwDocumentManagerLicenseKey()
    {
        byte[] encodedKey = new byte[]{0x45, 0x2, 0x4e, 0x4, 0x5a, 0x6, 0x4b, 0x8, 0x40, 0xa, 0x48, 0xc, 0x48, 0xe,
            0x41, 0x10, 0x42, 0x12, 0x56, 0x14, 0x4a, 0x16, 0x5c, 0x18, 0x5c, 0x1a, 0x42, 0x1c
        };
        string key = string.Empty;
        for (int i = 0; i < encodedKey.Length; i++)
        {
            encodedKey[i] = (byte)(encodedKey[i] ^ (i + 1));
            if ((i & 1) == 1)
            {
                key += ((char)encodedKey[i - 1]).ToString();
            }
        }
        return (key);
    }
}
#pragma warning restore 1591
