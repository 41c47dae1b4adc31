using System;

namespace SoldaVo.Services.OnLine
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
