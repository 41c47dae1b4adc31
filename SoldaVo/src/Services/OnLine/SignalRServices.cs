using JSignalRCommon.Helpers;
using JSignalRCommon.Models;
using JSignalRCommon.Models.Enums;
using Microsoft.AspNetCore.SignalR.Client;
using SoldaVo.Models;
using System;
using System.Threading.Tasks;
using TalroRo.Models;

namespace SoldaVo.Services.OnLine
{
    /// <summary>
    /// The terminal's link to the hub that commands terminals. The hub calls "ReceiveMessage"
    /// with a command and "EnteredOrExited" when another terminal comes or goes; the terminal
    /// calls the hub's "SendMessage" with its status.
    /// </summary>
    public class SignalRServices
    {
        public HubConnection hubConnection;

        public event EventHandler<MessageEventArgs> OnReceivedMessage;
        public event EventHandler<MessageEventArgs> OnEnteredOrExited;

        /// <summary>
        /// url is the hub's whole address, e.g. http://127.0.0.1:5000/hub.
        /// </summary>
        public void Create(string url)
        {
            hubConnection = new HubConnectionBuilder()
                .WithUrl(url)
                .Build();

            hubConnection.On<string>("ReceiveMessage", message =>
                OnReceivedMessage?.Invoke(this, new MessageEventArgs() { Message = message }));
            hubConnection.On<string>("EnteredOrExited", message =>
                OnEnteredOrExited?.Invoke(this, new MessageEventArgs() { Message = message }));
        }

        /// <summary>
        /// A hub that can't be reached leaves the connection disconnected; the caller's timer
        /// starts anyway and retries on its tick.
        /// </summary>
        public async Task ConnectAsync()
        {
            try
            {
                await hubConnection.StartAsync();
            }
            catch (Exception exc)
            {
                Console.WriteLine("SignalRServices: not connected: " + exc.Message);
            }
        }

        public async Task SendMessageDeviceStatusAsync()
        {
            await SendAsync(new
            {
                CommandType = new CommandType() { ApiCommands = ApiCommandsEnum.DeviceStatus },
                DeviceData = CurrentDeviceData(),
                Battery = new
                {
                    PowerSource = Xamarin.Essentials.Battery.PowerSource.ToString(),
                    Xamarin.Essentials.Battery.ChargeLevel,
                    State = Xamarin.Essentials.Battery.State.ToString()
                }
            });
        }

        /// <summary>
        /// Tells the hub the power source the terminal last changed to (taken from or put into
        /// its cradle).
        /// </summary>
        public async Task SendMessageDeviceOperationAsync()
        {
            await SendAsync(new
            {
                CommandType = new CommandType() { ApiCommands = ApiCommandsEnum.DeviceOperation },
                DeviceData = CurrentDeviceData(),
                Battery = new
                {
                    PowerSource = BatteryLastState.PowerSource.ToString(),
                    BatteryLastState.ChargeLevel
                }
            });
        }

        private static DeviceData CurrentDeviceData()
        {
            return new DeviceData(DeviceStatusService.DeviceId, DeviceStatusService.DeviceNameFromApi, ConfigMB.SystemAPI_Customer_Phone)
            {
                SoftwareVersion = Xamarin.Essentials.AppInfo.VersionString
            };
        }

        /// <summary>
        /// The callers await this in async void handlers (a timer, a battery event), where a
        /// throw would end the app; a connection lost meanwhile only loses this message, and the
        /// caller's timer reconnects.
        /// </summary>
        private async Task SendAsync(object message)
        {
            try
            {
                await hubConnection.SendAsync("SendMessage", JSonHelpers.MessageSerialize(message));
            }
            catch (Exception exc)
            {
                Console.WriteLine("SignalRServices: not sent: " + exc.Message);
            }
        }
    }
}
