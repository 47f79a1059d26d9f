using System;
using System.Linq;
using System.Windows.Forms;

namespace Awesome.Iiko.ViewSession.Helpers
{
    /// <summary>
    /// Returns the first screen matching the predicate, or null when none matches.
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// Первый экран, подходящий под условие, или null
        /// </summary>
        public static Screen GetScreen(Func<Screen, bool> predicate) => Screen.AllScreens.FirstOrDefault(predicate);
    }
}
