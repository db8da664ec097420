/*
 * Tracks which of the wizard's three steps is current and exposes a colour and a done flag for
 * each step for binding. Setting CurrentStep is what drives the six derived properties: the
 * current step is black, finished steps get the teal accent and later steps get gray. Each derived
 * setter raises a property-changed event only when its value actually changes, so moving between
 * steps notifies only the properties that differ.
 */
using System.Drawing;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
	public class WhereAmI : ObservableObject
	{
		private Step m_currentStep;

		private bool m_step1Done;
		private bool m_step2Done;
		private bool m_step3Done;

		private Color m_step1Color;
		private Color m_step2Color;
		private Color m_step3Color;

		public WhereAmI()
		{
			CurrentStep = Step.One;
		}

		public Step CurrentStep
		{
			get
			{
				return m_currentStep;
			}

			set
			{
				// Reassigning the same step returns early, so no colours or flags are reset or
				// announced again.
				if (m_currentStep != value)
				{
					m_currentStep = value;
					switch (m_currentStep)
					{
						case Step.One:
							{
								Step1Color = Color.Black;
								Step2Color = C.Color_CalbeliaGray4;
								Step3Color = C.Color_CalbeliaGray4;

								Step1Done = false;
								Step2Done = false;
								Step3Done = false;
							}
							break;

						case Step.Two:
							{
								// Moving from One to Two changes Step1Color, Step2Color and
								// Step1Done, so three change events fire. The step 3 values stay
								// gray and false and raise nothing.
								Step1Color = C.Color_CalbeliaTealAccent;
								Step2Color = Color.Black;
								Step3Color = C.Color_CalbeliaGray4;

								Step1Done = true;
								Step2Done = false;
								Step3Done = false;
							}
							break;

						case Step.Three:
							{
								Step1Color = C.Color_CalbeliaTealAccent;
								Step2Color = C.Color_CalbeliaTealAccent;
								Step3Color = Color.Black;

								Step1Done = true;
								Step2Done = true;
								Step3Done = false;
							}
							break;

						// Done marks all three steps finished and accented, and leaves none black.
						case Step.Done:
							Step1Color = C.Color_CalbeliaTealAccent;
							Step2Color = C.Color_CalbeliaTealAccent;
							Step3Color = C.Color_CalbeliaTealAccent;

							Step1Done = true;
							Step2Done = true;
							Step3Done = true;

							break;

						// For any other Step value the new step is stored, but colours and flags
						// keep their previous values.
						default:
							break;
					}
				}
			}
		}

		public bool Step1Done
		{
			get
			{
				return m_step1Done;
			}

			set
			{
				// This guard stops bound controls from refreshing on assignments that change
				// nothing.
				if (m_step1Done != value)
				{
					m_step1Done = value;
					RaisePropertyChangedEvent("Step1Done");
				}
			}
		}

		public bool Step2Done
		{
			get
			{
				return m_step2Done;
			}

			set
			{
				if (m_step2Done != value)
				{
					m_step2Done = value;
					RaisePropertyChangedEvent("Step2Done");
				}
			}
		}

		public bool Step3Done
		{
			get
			{
				return m_step3Done;
			}

			set
			{
				if (m_step3Done != value)
				{
					m_step3Done = value;
					RaisePropertyChangedEvent("Step3Done");
				}
			}
		}

		public Color Step1Color
		{
			get
			{
				return m_step1Color;
			}

			set
			{
				// Uses Color's equality operator, which also compares whether a colour is named. A
				// named colour and an ARGB colour of the same shade therefore count as different
				// and raise an event.
				if (m_step1Color != value)
				{
					m_step1Color = value;
					RaisePropertyChangedEvent("Step1Color");
				}
			}
		}

		public Color Step2Color
		{
			get
			{
				return m_step2Color;
			}

			set
			{
				if (m_step2Color != value)
				{
					m_step2Color = value;
					RaisePropertyChangedEvent("Step2Color");
				}
			}
		}

		public Color Step3Color
		{
			get
			{
				return m_step3Color;
			}

			set
			{
				if (m_step3Color != value)
				{
					m_step3Color = value;
					RaisePropertyChangedEvent("Step3Color");
				}
			}
		}
	}
}
