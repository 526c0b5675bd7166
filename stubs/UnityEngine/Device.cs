// Stand-in for the engine's device API (Screen, SystemInfo, Input/Touch, Profiler),
// written from the game's callers for a headless .NET build. The host sets touches and the mouse.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        // The game's design size (ContentData.DEFAULT_SCREEN_WIDTH/HEIGHT), landscape.
        public static int width = 1280;
        public static int height = 720;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceModel = "Headless";
        public static string deviceName = "headless";
        public static DeviceType deviceType = DeviceType.Handheld;
        public static string deviceUniqueIdentifier = "00000000000000000000000000000000";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "cpu";
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 2048;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "None";
        public static int graphicsShaderLevel => 30;
        public static int graphicsPixelFillrate => -1;
        public static int supportedRenderTargetCount => 1;
        public static bool supportsImageEffects => true;
        public static bool supportsRenderTextures => true;
        public static bool supportsShadows => true;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
    }

    public static class Input
    {
        static Touch[] _touches = new Touch[0];

        /// <summary>Host: the touches of the coming frames (until set again).</summary>
        public static void SetTouches(params Touch[] t) { _touches = t ?? new Touch[0]; }

        public static int touchCount => _touches.Length;
        public static Touch[] touches => (Touch[])_touches.Clone();
        /// <summary>
        /// Always zero and never pressed here, unlike Unity, which reads the mouse; only SetTouches
        /// feeds input.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
    }

    public static class Profiler
    {
        public static uint usedHeapSize => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
    }
}
