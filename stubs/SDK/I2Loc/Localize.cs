// Stands in for I2 Localization's Localize component: shows the translation of its term on the label beside it.
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term;

		public void SetTerm(string term)
		{
			Term = term;
			UILabel label = GetComponent<UILabel>();
			if (label != null)
				label.text = LocalizationManager.GetTermTranslation(term);
		}

		void Start()
		{
			if (!string.IsNullOrEmpty(Term))
				SetTerm(Term);
		}
	}
}
