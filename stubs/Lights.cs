// Stand-ins for the light controllers of the device library (Manager.RaspberryHandlers,
// Manager.ArduinoHandlers). They are stand-ins: no pin is driven; every Send succeeds.
using System;
using System.Collections.Generic;

namespace Manager.RaspberryHandlers
{
    public class RaspberryResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public static class RaspberryHandler
    {
        public static RaspberryResult Send(List<Tuple<int, int>> pins) => new RaspberryResult { Success = true };
    }
}

namespace Manager.ArduinoHandlers
{
    public class ArduinoResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public static class ArduinoHandler
    {
        public static ArduinoResult Send(List<Tuple<int, int>> pins) => new ArduinoResult { Success = true };
    }
}
