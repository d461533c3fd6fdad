using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;

namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This class calls the XCT.Init because it will reset the build otherwise
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Only the call matters; it keeps the toolkit assembly referenced so XCT.Init runs at
        /// startup.
        /// </summary>
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
