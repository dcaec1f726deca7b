/*
 * Service contracts for push start-up, weather and motion input. The gesture and shake contracts
 * each pair a start event with an end event, and the handlers of both receive no data.
 */
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using SolbeTro.Classes;

namespace SolbeTro.Interfaces
{
    public interface IPnPnotificationService
    {
        ///<summary>
        /// Initialize the Push notifications
        /// </summary>
        void Initialize(string OneSignalAppId, string GoogleProjectNumber);
    }
    public interface ITSWeather
    {
        /// <summary>
        /// A null result is allowed, so callers check it before use.
        /// </summary>
        Task<string?> UserWeatherTask();
        Task UpdateWeatherTask();
    }
    public interface IGyroscopeService
    {
        event Action GestureStartedEvent;
        event Action GestureEndedEvent;
    }
    public interface IShakeService
    {
        event Action ShakeStartedEvent;
        event Action ShakeEndedEvent;
    }
}
