using System.Diagnostics;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests.Hosting {
   /// <summary>
   /// An X display for the WinForms tests: the one DISPLAY names, else an Xvfb of their own that ends
   /// with its last client, this test process (held by one connection, as GDI+ connects and leaves).
   /// </summary>
   public sealed class Display {
      public Display() {
         if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) {
            return;
         }
         var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x1024x24 -nolisten tcp -terminate") {
            UseShellExecute = false, RedirectStandardOutput = true,
         });
         var display = ":" + xvfb!.StandardOutput.ReadLine();
         XOpenDisplay(display);
         Environment.SetEnvironmentVariable("DISPLAY", display);
      }

      [DllImport("libX11.so.6")]
      private static extern IntPtr XOpenDisplay(string name);
   }

   [CollectionDefinition(nameof(Display))]
   public class DisplayCollection : ICollectionFixture<Display> {
   }
}
