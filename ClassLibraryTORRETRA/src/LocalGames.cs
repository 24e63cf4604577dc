/*
 * Holds two local install records, LocalBattlenet and LocalSteam, plus the protobuf-net contracts
 * Fields and Database. Fields carries a list of Database records, each made of five string
 * members.
 */
using System.Collections.Generic;


namespace ClassLibraryTORRETRA
{

    public class LocalBattlenet
    {
        public string buildid { get; set; }
        public string pathProduct { get; set; }
        public bool state_flags { get; set; }
    }

    public class LocalSteam
    {
        public string id {  get; set; }
        public string buildid { get; set; }
        public long data_unix { get; set; }
        public bool state_flags { get; set; }
        /// <summary>
        /// Nullable, so it can hold a third state besides true and false; is_betta is the only
        /// member with an explicit default, false.
        /// </summary>
        public bool? workshop { get; set; }
        public bool is_betta { get; set; } = false;
        public int DownloadType {  get; set; }
        public int UpdateResult { get; set; }
    }

    #region Database
    [ProtoBuf.ProtoContract]
    public class Database
    {
        /// <summary>
        /// The ProtoMember numbers are the wire tags. Changing or reusing one breaks reading data
        /// written under the old numbering, while renaming a property does not affect the wire.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public string productInstall { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string activeInstalls { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public string activeProcesses { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public string productConfigs { get; set; }
        [ProtoBuf.ProtoMember(5)]
        public string downloadSettings { get; set; }
   
    }
    #endregion
    #region Fields
    [ProtoBuf.ProtoContract]
    public class Fields
    {

        /// <summary>
        /// Tag 1 carries the repeated Database entries.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public List<Database> database { get; set; }


    }
    #endregion
}
