using Loteria.Scenes;
using Xunit;

namespace Loteria.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TitleOpensMisTablas()
        {
            using (RunningApp app = RunningApp.Start())
            {
                Assert.IsType<TitleScene>(app.Scene);
                app.Tap("sprite UI/misTablasButtonImage1.png");
                Assert.IsType<myTabletsScene>(app.Scene);
                Assert.Contains("label \"Jugar\"", app.Screen);
            }
        }
    }
}
