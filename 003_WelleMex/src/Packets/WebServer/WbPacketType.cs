namespace WelleMex.Packets.WebServer {
    /// <summary>
    /// Members without an explicit value continue from 4, so inserting or reordering any member
    /// shifts every later wire value.
    /// </summary>
    public enum WbPacketType : byte {
        Failure = 0,
        List = 1,
        GetMapInfo = 2,
        RGB = 3,
        SaveMap = 4,
        SaveCharPic,
        SaveClassPic,
        AssetCheck,
        GetAssets,
        CheckCode,
        Login,
        UpdateAccount,
        CreateAccount,
        Verification,
        Edit,
        DeleteAccount,
        AddAsset,
        GetAttainments,
        GetPetInfo,
        GetXmls,
        GetPeripherals,
        GetNews
    }
}
