/*
 * Data shapes with DataMember names: TrueColor_MNT holds an update timestamp, a list of
 * TrueColorSync entries and a list of plain strings, and each TrueColorSync holds a model name, an
 * integer index, a type string and a list of mode strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace UC_True_Color
{
    class TrueColor_MNT
    {
        [DataMember(Name = "UpdateDate")]
        public DateTime UpdateDate { get; set; }
        [DataMember(Name = "True_Color_Sync")]
        public List<TrueColorSync> True_Color_Sync { get; set; }
        [DataMember(Name = "True_Color_Other")]
        public List<string> True_Color_Other { get; set; }
    }
    public class TrueColorSync
    {
        [DataMember(Name = "MNT_ModelName")]
        public string MNT_ModelName { get; set; }
        [DataMember(Name = "MNT_Index")]
        public int MNT_Index { get; set; }
        [DataMember(Name = "MNT_Type")]
        public string MNT_Type { get; set; }
        [DataMember(Name = "MNT_Mode")]
        public List<string> MNT_Mode { get; set; }

    }
}
