// Tests of the toolkit's controls: fonts, labels, buttons and the second state of toggle buttons.
using System.Reflection;
using CocosSharp;
using TELSALIA;
using Xunit;

namespace Loteria.Tests
{
    public class ToolkitControlsTests
    {
        /// <summary>
        /// Reads the label's private font field through the app's Field helper, then reads the
        /// GSFont's non-public instance property "name" by reflection, so that two labels' fonts
        /// can be compared by name.
        /// </summary>
        static string FontName(RunningApp app, GSLabel label)
        {
            GSFont font = app.Field<GSFont>(label, "font");
            return (string)typeof(GSFont).GetProperty("name", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(font);
        }

        [Fact]
        public void FontWithoutSizeInItsNameGivesAnUnscaledLabel()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // Unlike the "tahoma-44" used in the other tests, this font name has no size
                // suffix, and the label for "Hola" at size 22 is expected to measure exactly 88 by
                // 53.
                GSLabel label = new GSLabel("Hola", 22, new GSFont("tahoma", true));
                Assert.Equal(88, label.Width);
                Assert.Equal(53, label.Height);
            }
        }

        [Fact]
        public void LabelSetFontKeepsTheSizeAlignmentColorAndWidth()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSLabel label = new GSLabel("Cuatro cartas en linea.", 22, new GSFont("tahoma-44", true));
                label.TextAlignment = CCTextAlignment.Right;
                label.Color = CCColor3B.Blue;
                // A width of 100 makes the text wrap, and at size 44 the test expects four lines
                // of 53 each, a height of 212.
                label.SetWidth(100);
                label.SetFontSize(44);
                Assert.Equal(4 * 53, label.Height);

                // Setting a font again must not undo the earlier steps: the wrapped height stays
                // 212, and the right alignment and blue colour set before are still there.
                label.SetFont(new GSFont("tahoma-44", true), 0);
                Assert.Equal(4 * 53, label.Height);
                Assert.Equal(CCTextAlignment.Right, label.TextAlignment);
                Assert.Equal(CCColor3B.Blue, label.Color);
            }
        }

        [Fact]
        public void ButtonSetFontReplacesItsLabel()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSButton button = new GSButton("UI/blue_button.png", "Otra vez");
                app.Scene.AddChild(button);
                // Exactly one label with the button's text must remain after the call, so the new
                // label takes the place of the old one rather than being added beside it.
                button.SetFont(new GSFont("tahoma-44", true));
                Assert.Single(app.FindAll("label \"Otra vez\""));
            }
        }

        [Fact]
        public void ToggleWithOnlyASecondTextTogglesBackAndKeepsTheButtonFont()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSToggleButton box = new GSToggleButton("UI/checkbox.png", "Apagado");
                // Only a second text is given here, with an empty first argument, and the second
                // label is then expected to use the same font name as the button's own label.
                box.SetSecondState("", "Prendido");
                app.Scene.AddChild(box);
                Assert.Equal(FontName(app, app.Field<GSLabel>(box, "label")), FontName(app, app.Field<GSLabel>(box, "secondLabel")));

                // The first toggle shows "Prendido" and the second shows "Apagado" again; each
                // text, and the checkbox sprite, must appear exactly once.
                box.Toggle();
                Assert.Single(app.FindAll("label \"Prendido\""));
                box.Toggle();
                Assert.Single(app.FindAll("label \"Apagado\""));
                Assert.Single(app.FindAll("sprite UI/checkbox.png"));
            }
        }

        [Fact]
        public void ToggleSecondStatePartsSetAgainAreReplacedNotDoubledOrLost()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSToggleButton box = new GSToggleButton(Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro esquinas.");
                // The second state, its icon and its font are each set more than once before the
                // toggle. After the box is added, there must be one label with the text, and no
                // sprite of the first icon, which the second icon replaced.
                box.SetSecondState(Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro esquinas.");
                box.SetSecondIcon(new GSIcon("UI/checkbox.png") { Height = 30 }, IconPos.LEFT);
                box.SetSecondIcon(new GSIcon("UI/selected_checkbox.png") { Height = 30 }, IconPos.LEFT);
                box.SetSecondFont(new GSFont("tahoma-44", true));
                box.Toggle();
                app.Scene.AddChild(box);
                Assert.Single(app.FindAll("label \"Cuatro esquinas.\""));
                Assert.Empty(app.FindAll("sprite UI/checkbox.png"));

                // The second state is set again while it is showing; the old label must go, the
                // new one must appear once, and the icon set earlier must stay.
                box.SetSecondState(Layout.VERTICAL, "", new GSFont("tahoma-44", true), "Esquinas");
                Assert.Empty(app.FindAll("label \"Cuatro esquinas.\""));
                Assert.Single(app.FindAll("label \"Esquinas\""));
                Assert.Single(app.FindAll("sprite UI/selected_checkbox.png"));
            }
        }
    }
}
