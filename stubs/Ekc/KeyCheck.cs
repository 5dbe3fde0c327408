// Stand-in for the Ekc licence-key client and its key server (outside code, not served).
// Written from the calls that MyLibrary and the main app (dravoVik) make. The local key service
// opens and loads its key file, with no key registered in it. As a licence server it always
// refuses: nothing is registered, no licence is made, every activation fails with an error.
namespace Ekc
{
    public class KeyCheck
    {
        public enum TErrType { None, KeyServer, KeyString }

        public uint KeyID { get; set; }
        public int ProgramID { get; set; }
        public int ModuleID { get; set; }
        public int KeyLocation { get; set; }
        public string ErrStr { get; private set; } = "";
        public TErrType ErrType { get; private set; } = TErrType.None;

        public KeyCheck() { }

        public KeyCheck(uint keyId, int programId, int moduleId, int keyLocation, string secret, string path)
        {
            KeyID = keyId; ProgramID = programId; ModuleID = moduleId; KeyLocation = keyLocation;
        }

        private bool Refuse(TErrType type, string message)
        {
            ErrType = type;
            ErrStr = message;
            return false;
        }

        public bool OpenKeySrv(int mode) => true;

        public bool CloseKeySrv(int mode) => true;

        public bool InitLicKey() => true;

        public bool IsRegistered() => false;

        public bool RemakeLicense() => Refuse(TErrType.KeyString, "No licence key can be made.");

        public bool UpdateLimitKey(uint count) => Refuse(TErrType.KeyServer, "The key server is not available.");
    }

    public class AutoActivation
    {
        public int ErrCode { get; private set; }
        public string ErrStr { get; private set; } = "";

        public bool AutoActivate(KeyCheck keyCheck, string activationKey)
        {
            ErrCode = 101;
            ErrStr = "The activation key could not be found";
            return false;
        }

        public Ekasrv.Server.GetProductStatusRes GetProductStatus(string activationKey)
        {
            return new Ekasrv.Server.GetProductStatusRes { ErrorCode = 101, ProductTitle = "" };
        }
    }
}

namespace Ekasrv.Server
{
    public class GetProductStatusRes
    {
        public int ErrorCode { get; set; }
        public string ProductTitle { get; set; }
    }
}
