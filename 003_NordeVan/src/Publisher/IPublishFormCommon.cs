/*
 * Shared contract exposing a publish dialog's owner, description, read-only, team and tag controls
 * and error provider to common code.
 */
using System.Windows.Forms;

namespace NordeVan.Publisher
{
	public interface IPublishFormCommon
	{
		string Text { get; set; }
		ComboBox OwnerField { get; }
		TextBox DescriptionField { get; }
		CheckBox IsReadOnlyField { get; }
		CheckedListBox TeamsField { get; }
		CheckedListBox TagsField { get; }
		Button OkButton { get; }
		ErrorProvider ErrorProvider { get; }
		void Localize();
	}
}
