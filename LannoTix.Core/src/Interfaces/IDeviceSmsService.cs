/*
 * Device-side SMS and permission contract: async Request methods ask for a permission and return
 * the outcome, synchronous Has methods check the current state, and SendSms has an overload that
 * chooses a SIM by number.
 */
namespace LannoTix.Core.Interfaces;

public interface IDeviceSmsService{
    Task<bool> RequestPhoneStatePermission();
    Task<bool> RequestIgnoreBatteryOptimizationsPermission();
    Task<bool> RequestNotifications();
    void SendSms(string phoneNumber,string message);
    bool IsAirPlaneOn(); 
    bool HasSignal(); 
    void SendSms(string phoneNumber,string message,int simNb);
    bool CanSendSms();
    int NbSimCard();
    bool HasReadPhoneStatePermission();
    bool HasRequestIgnoreBatteryOptimizations();
    /// <summary>
    /// Unlike the other Has checks, this one is asynchronous.
    /// </summary>
    Task<bool> HasNotificationPermission();
    Task<bool> RequestUseExactAlarmPermission();
    Task<bool> RequestScheduleExactAlarmPermission();
    bool HasUseExactAlarmPermission();
    bool HasScheduleExactAlarmPermission();
    bool CanScheduleExactAlarms(); 
}
