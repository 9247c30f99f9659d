/*
 * State model over SettingsStateData that adds no members of its own.
 */
using UnityEngine;

namespace TabTale
{
	public class SettingsStateModel : StateModel<SettingsStateData> {

	}
}
