/*
 * Small enums for shape kinds, date formats, distance units, languages, asset roles and map object
 * sources.
 */
using System;

namespace SolbeTro
{
    public enum BaseShapeType
    {
        /// <summary>
        /// Unknown is value 0, the default for an unset BaseShapeType.
        /// </summary>
        Unknown,
        Poly,
        Circle,
        Marker
    }
    public enum DateFormat
    {
        GB,
        US
    }
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }
    public enum Language
    {
        English,
        French,
        Spanish,
        Dutch,
        German,
        Italian

    }
    /// <summary>
    /// A flags enum, so one asset can carry both isMaster and isSlave; None means neither.
    /// </summary>
    [Flags]
    public enum SystemAssetSettings
    {
        None = 0,
        isMaster = 1,
        isSlave = 2
    }
  
    public enum MapObjSource
    {
        Device,
        Fence,
        History,
        OtherUser
    }
}
