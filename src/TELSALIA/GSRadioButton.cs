using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a customized CCMenuItemToggle object with a Text CCLabel
    /// </summary>
    public class GSRadioButton : GSToggleButton
	{
		/// <summary>
		/// Gets or sets the identifier of the radio button for a RadioGroupController
		/// </summary>
		/// <value>The identifier.</value>
		public int Id { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSRadioButton"/> class
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="bgGraphicName">Background graphic name.</param>
        /// <param name="textLabel">Text label.</param>
        public GSRadioButton (int id, string bgGraphicName = "", string textLabel = ""):
            base ("", "")
        {
            // The base is built with empty names, and Init then applies the real graphic. Defaults
            // are a horizontal layout and the default font.
            Init (id, Layout.HORIZONTAL, bgGraphicName, null, textLabel);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSRadioButton"/> class
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="layout">Layout.</param>
        /// <param name="bgGraphicName">Background graphic name.</param>
        /// <param name="textLabel">Text label.</param>
        public GSRadioButton (int id, Layout layout, string bgGraphicName = "", string textLabel = ""):
            base ("", "")
        {
            Init (id, layout, bgGraphicName, null, textLabel);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSRadioButton"/> class
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="layout">Layout.</param>
        /// <param name="bgGraphicName">Background graphic name.</param>
        /// <param name="font">Font.</param>
        /// <param name="textLabel">Text label.</param>
        public GSRadioButton (int id, Layout layout, string bgGraphicName = "", GSFont font = null, string textLabel = ""):
            base ("", "")
        {
            Init (id, layout, bgGraphicName, font, textLabel);
        }
            
        /// <summary>
        /// Inits the radio button
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="layout">Layout.</param>
        /// <param name="bgGraphicName">Background graphic name.</param>
        /// <param name="font">Font.</param>
        /// <param name="textLabel">Text label.</param>
        protected void Init (int id, Layout layout, string bgGraphicName, GSFont font, string textLabel)
        {
            // The controller finds buttons by Id. With duplicate Ids in one controller, lookups
            // take the first match.
            Id = id;

            base.Init (layout, bgGraphicName, font, textLabel);
        }

        /// <summary>
        /// Sets the radio button checked. This should be called by the RadioButtonController only
        /// because it takes care of selection of the rest of the RadioButtons in this group.
        /// </summary>
        /// <param name="val">If set to <c>true</c> val.</param>
        public void SetChecked (bool val)
		{
            // Sets the state directly without informing the controller, so other buttons in the
            // group stay as they are.
            SetState (val);
		}
	}
}
