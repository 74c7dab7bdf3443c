// Stand-in for the Windows Phone vibration motor (Microsoft.Devices.VibrateController), a
// device that a desktop does not have. Start writes one line with the duration instead.
using System;

namespace Microsoft.Devices
{
    public sealed class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
            Console.WriteLine("vibrate " + duration.TotalSeconds + " s");
        }
    }
}
