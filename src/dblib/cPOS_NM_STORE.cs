namespace dblib
{
    // A store's number and name, as mainfunc.GetPOS_NM_STORE fills it.
    public class cPOS_NM_STORE
    {
        public string MsgId;
        public string NO_STORE;
        /// <summary>
        /// GetPOS_NM_STORE fills only this, looked up by NO_STORE.
        /// </summary>
        public string NM_STORE;
        public string KEY_TEXT;
    }
}
