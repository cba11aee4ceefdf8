using System;
using System.Collections.Generic;
using System.Linq;

namespace TELSALIA
{
    /// <summary>
    /// Represents a custom controller for the group of radio buttons. Does not control which buttons are set, but
    /// ensures that only one button is checked, while other buttons were unchecked. Since this class doesn't
    /// extend any nodes and is not a node on its own, GSRadioButton will not be removed from the parent 
    /// if you are using this class. You should do it manually.
    /// </summary>
    public class GSRadioButtonController
    {
        /// <summary>
        /// The list of all radio buttons assigned to this controller
        /// </summary>
        private List <GSRadioButton> radios;

        /// <summary>
        /// The identifier of the selected radio button
        /// </summary>
		private int selectedRadioId = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSRadioButtonController"/> class
        /// </summary>
        public GSRadioButtonController ()
        {
            // The controller does not own the buttons and never removes them from their parent.
            radios = new List<GSRadioButton> ();
        }

        /// <summary>
        /// Adds the radio button to the controller's list of buttons
        /// </summary>
        /// <param name="radio">Radio.</param>
        /// <param name="selected">If set to <c>true</c> selected.</param>
        public void AddRadio (GSRadioButton radio, bool selected = false)
        {
            radios.Add (radio);

            // Selecting happens before the click handler is attached. An Id that is already
            // selected changes nothing.
            if (selected)
            {
                SetSelected (radio.Id);
            }

            //remove old click handler
            radio.RemoveDefaultClickHandler ();
            // Adding the same radio twice attaches ClickHandler twice.
            radio.Clicked += ClickHandler;
        }

        /// <summary>
        /// Sets the selected radio button with a given id
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void SetSelected (int id)
        {
            // Reselecting the current Id is a no-op, so the checked button is not set again.
            if (selectedRadioId == id)
            {
                return;
            }

            // The first button with this Id is used. An unknown Id leaves the selection unchanged.
            GSRadioButton radio = radios.Where (r => r.Id == id).FirstOrDefault ();

            if (radio != null)
            {
                // The new button is checked before the old one is unchecked. The old one is found
                // by its stored Id.
                radio.SetChecked (true);

                if (selectedRadioId != -1)
                {
                    //uncheck previously selected radio button with selectedRadioId if it exists
                    radio = radios.Where (r => r.Id == selectedRadioId).FirstOrDefault ();

                    if (radio != null)
                    {
                        radio.SetChecked (false);
                    }
                }

                selectedRadioId = id;
            }
        }

        /// <summary>
        /// The click handler for the radio button. Ensures that it checks the radio, and assings it
        /// as the current checked radio button
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        protected void ClickHandler (object sender, EventArgs args)
        {
            GSRadioButton radio = (GSRadioButton)sender;

            // A click on the selected radio changes nothing in the controller, so clicking never
            // leaves the group with no selection.
            if (radio.Id != selectedRadioId)
            {
                radio.SetChecked (true);
                SetSelected (radio.Id);
            }
        }
    }
}
