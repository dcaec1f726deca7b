/*
 * Settings object serialized with Newtonsoft JSON: one integer distance per place category, two
 * flags, a version string and three timestamps. Each property is read and written under the key in
 * its JsonProperty attribute, so those key strings, not the property names, define the stored
 * format. Most distances use IgnoreAndPopulate, so a 0 is left out of the JSON and a missing key
 * reads back as 0. The constructor seeds the first two distances and the version and date fields;
 * the reset in SettingsViewModel later writes 256 or 128 into the category distances.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace SolbeTro.Classes
{
    /// <summary>
    /// DataObject comes from System.ComponentModel for design-time data tools; Newtonsoft does not
    /// use it.
    /// </summary>
    [DataObject]
    public class TSStorage : ListBase
    {
        /// <summary>
        /// Reading a file fills a new instance, so keys absent from the file keep these constructor
        /// values, except that IgnoreAndPopulate members are set to their default.
        /// </summary>
        public TSStorage()
        {
            // 5 and 500 remain after reading a file that lacks Distance_училища or Distance_HOME,
            // since these keys have no DefaultValueHandling. The distance reset does not change
            // either.
            Distanceучилища = 5;
            DistanceHome = 500;
            // Stays MinValue until SettingsViewModel stamps DateTime.Now after a date-range or
            // notify-period notification.
            Datetime = DateTime.MinValue;
            TSVersion = System.String.Empty;
        }
        /// <summary>
        /// Written on every save, because no DefaultValueHandling is set.
        /// </summary>
        [JsonProperty("TSVersion")]
        public string TSVersion { get; set; }
        /// <summary>
        /// Written on every save with MinValue included, unlike Timestamp and Modified, which leave
        /// it out.
        /// </summary>
        [JsonProperty("Datetime")]
        public DateTime Datetime { get; set; }

        /// <summary>
        /// This key and Distance_HOME are written even at 0, since neither sets
        /// DefaultValueHandling.
        /// </summary>
        [JsonProperty("Distance_училища")]
        public int Distanceучилища { get; set; }
        [JsonProperty("Distance_HOME")]
        public int DistanceHome { get; set; }
        /// <summary>
        /// IgnoreAndPopulate: writing skips a 0, and reading a file without the key sets 0, so 0
        /// survives a round trip without being stored. ReferenceLoopHandling has no effect on an
        /// int or bool, which cannot form a reference loop. The reset writes 256 here.
        /// </summary>
        [JsonProperty("Distance_Sports", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSports { get; set; }
        /// <summary>
        /// Each Distance_ key below repeats the Distance_Sports handling; only Distance_Agency uses
        /// a different DefaultValueHandling.
        /// </summary>
        [JsonProperty("Distance_Marinas", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMarinas { get; set; }
        [JsonProperty("Distance_Beaches", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBeaches { get; set; }
        [JsonProperty("Distance_Camping", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCamping { get; set; }
        [JsonProperty("Distance_Parking", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceParking { get; set; }
        [JsonProperty("Distance_POI", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePOI { get; set; }
        /// <summary>
        /// The key Distance_DogArea differs from the property name. Renaming the property keeps old
        /// files readable. Changing the key leaves a saved value unread under default serializer
        /// settings, and the property then reads 0.
        /// </summary>
        [JsonProperty("Distance_DogArea", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceDogParks { get; set; }
        [JsonProperty("Distance_EBike", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceEBike { get; set; }
        /// <summary>
        /// Stored under the singular Distance_Airport, like Distance_Bar and Distance_Restaurant
        /// just below.
        /// </summary>
        [JsonProperty("Distance_Airport", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceAirports { get; set; }
        [JsonProperty("Distance_Bar", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBars { get; set; }
        [JsonProperty("Distance_Restaurant", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceRestaurants { get; set; }
        [JsonProperty("Distance_Places", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePlaces { get; set; }
        /// <summary>
        /// Distance_BusStop and Distance_BusStation further down are separate keys holding separate
        /// values.
        /// </summary>
        [JsonProperty("Distance_BusStop", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBusStops { get; set; }
        [JsonProperty("Distance_Diving", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceDiving { get; set; }
        [JsonProperty("Distance_Pharmacy", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePharmacy { get; set; }
        [JsonProperty("Distance_Sights", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSights { get; set; }
        [JsonProperty("Distance_Hospitals", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceHospitals { get; set; }
        [JsonProperty("Distance_Church", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceChurches { get; set; }
        [JsonProperty("Distance_Clinics", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceClinics { get; set; }
        [JsonProperty("Distance_Schools", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSchools { get; set; }
        [JsonProperty("Distance_Museums", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMuseums { get; set; }
        [JsonProperty("Distance_Cinemas", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCinemas { get; set; }
        /// <summary>
        /// Distance_Train and Distance_Metro are singular keys for plural property names; the key
        /// alone decides what is read.
        /// </summary>
        [JsonProperty("Distance_Train", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceTrains { get; set; }
        [JsonProperty("Distance_Metro", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMetros { get; set; }
        [JsonProperty("Distance_Motorcycle", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMotorcycle { get; set; }
        /// <summary>
        /// Only Ignore, not IgnoreAndPopulate: a 0 is still left out on write, but a missing key
        /// leaves the current value. That differs from the populate members only when an existing
        /// object is filled. The reset writes 128 here, not 256.
        /// </summary>
        [JsonProperty("Distance_Agency", DefaultValueHandling = DefaultValueHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceAgencies { get; set; }
        [JsonProperty("Distance_GasStation", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGasStations { get; set; }
        [JsonProperty("Distance_Supermarkets", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSupermarkets { get; set; }
        /// <summary>
        /// The key Distance_WineTash does not match the property name DistanceWineTasting; keep the
        /// key as written so saved files still load.
        /// </summary>
        [JsonProperty("Distance_WineTash", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceWineTasting { get; set; }
        [JsonProperty("Distance_CarChargeStation", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCarChargeStation { get; set; }
        [JsonProperty("Distance_SprayCarDepo", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSprayCarDepo { get; set; }
        [JsonProperty("Distance_Alcohol", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceAlcohol { get; set; }
        [JsonProperty("Distance_GayVenue", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGayVenue { get; set; }
        [JsonProperty("Distance_GiftShop", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGiftShop { get; set; }
        [JsonProperty("Distance_Ticket", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceTickets { get; set; }
        [JsonProperty("Distance_Stairs", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceStairs { get; set; }
        [JsonProperty("Distance_Elevator", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceElevator { get; set; }
        /// <summary>
        /// Distance_PublicWC and Distance_WC further down are distinct keys and values.
        /// </summary>
        [JsonProperty("Distance_PublicWC", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePublicWC { get; set; }
        [JsonProperty("Distance_DeadEnd", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceDeadEnd { get; set; }
        [JsonProperty("Distance_Sushi", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSushi { get; set; }
        [JsonProperty("Distance_Pizza", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePizza { get; set; }
        [JsonProperty("Distance_Breakfast", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBreakfast { get; set; }
        [JsonProperty("Distance_Burger", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBurger { get; set; }
        [JsonProperty("Distance_Italian", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceItalian { get; set; }
        [JsonProperty("Distance_Greek", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGreek { get; set; }
        [JsonProperty("Distance_Indian", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceIndian { get; set; }
        [JsonProperty("Distance_Chinese", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceChinese { get; set; }
        [JsonProperty("Distance_Healthy", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceHealthy { get; set; }
        /// <summary>
        /// Distance_GrillRozhen and Distance_Rozhen below are distinct keys.
        /// </summary>
        [JsonProperty("Distance_GrillRozhen", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGrillRozhen { get; set; }
        [JsonProperty("Distance_GrillMangal", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGrillMangal { get; set; }
        [JsonProperty("Distance_Mexican", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMexican { get; set; }
        [JsonProperty("Distance_Asian", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceAsian { get; set; }
        [JsonProperty("Distance_SelfySpot", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSelfySpot { get; set; }
        [JsonProperty("Distance_Piramids", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePiramids { get; set; }
        [JsonProperty("Distance_Rozhen", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceRozhen { get; set; }
        [JsonProperty("Distance_FamousHouse", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceFamousHouse { get; set; }
        [JsonProperty("Distance_Civic50", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCivic50 { get; set; }
        [JsonProperty("Distance_Segway", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSegway { get; set; }
        /// <summary>
        /// Distance_Segway and Distance_SegwayTour are separate keys, and the reset sets each to
        /// 256.
        /// </summary>
        [JsonProperty("Distance_SegwayTour", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceSegwayTour { get; set; }
        [JsonProperty("Distance_MovingGuru", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMovingGuru { get; set; }
        [JsonProperty("Distance_Mall", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMall { get; set; }
        [JsonProperty("Distance_Pets", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistancePets { get; set; }
        [JsonProperty("Distance_Coffee", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCoffee { get; set; }
        [JsonProperty("Distance_Bagel", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBagel { get; set; }
        [JsonProperty("Distance_Hmm", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceHmm { get; set; }
        [JsonProperty("Distance_BarTerrace", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBarTerrace { get; set; }
        [JsonProperty("Distance_ATMmachine", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceATMmachine { get; set; }
        [JsonProperty("Distance_BigPhoto", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBigPhoto { get; set; }
        [JsonProperty("Distance_BusStation", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBusStation { get; set; }
        [JsonProperty("Distance_Parks", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceParks { get; set; }
        [JsonProperty("Distance_Stadium", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceStadium { get; set; }
        [JsonProperty("Distance_Hotels", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceHotels { get; set; }
        [JsonProperty("Distance_Friends", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceFriends { get; set; }
        [JsonProperty("Distance_FriendPlaces", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceFriendPlaces { get; set; }
        /// <summary>
        /// The reset gives this one 128, like DistanceAgencies, but it keeps IgnoreAndPopulate.
        /// </summary>
        [JsonProperty("Distance_Forbidden", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceForbidden { get; set; }
        [JsonProperty("Distance_RedPanic", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceRedPanic { get; set; }
        /// <summary>
        /// Distance_Unknow and Distance_UnknowBike are distinct keys.
        /// </summary>
        [JsonProperty("Distance_Unknow", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceUnknow { get; set; }
        [JsonProperty("Distance_UnknowBike", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceUnknowBike { get; set; }
        [JsonProperty("Distance_WC", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceWC { get; set; }
        [JsonProperty("Distance_InterestingPlace", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceInterestingPlace { get; set; }
        [JsonProperty("Distance_Coke", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCoke { get; set; }
        [JsonProperty("Distance_Holidays", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceHolidays { get; set; }
        [JsonProperty("Distance_Beeetle", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceBeeetle { get; set; }
        [JsonProperty("Distance_Coolest", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceCoolest { get; set; }
        [JsonProperty("Distance_Go", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceGo { get; set; }
        [JsonProperty("Distance_Starbucks", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceStarbucks { get; set; }
        /// <summary>
        /// Last of the distances. A distance added after it needs IgnoreAndPopulate to behave like
        /// its neighbours, and its own line in the SettingsViewModel reset; otherwise the reset
        /// leaves it at its current value.
        /// </summary>
        [JsonProperty("Distance_Mac", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public int DistanceMac { get; set; }
        /// <summary>
        /// The IgnoreAndPopulate rule for a bool: false is not written, and a missing key reads as
        /// false.
        /// </summary>
        [JsonProperty("KeepLogged", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public bool KeepLogged { get; set; }
        [JsonProperty("MainAsk", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public bool MainAsk { get; set; }
        /// <summary>
        /// Ignore only: MinValue is left out on write, and a missing key leaves the current value.
        /// For a fresh instance that is MinValue, since the constructor does not set it.
        /// </summary>
        [JsonProperty("Timestamp", DefaultValueHandling = DefaultValueHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Same handling as Timestamp.
        /// </summary>
        [JsonProperty("Modified", DefaultValueHandling = DefaultValueHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        public DateTime Modified { get; set; }
    }
}
