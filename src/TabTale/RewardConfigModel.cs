/*
 * Looks up reward configurations by id from the configs held by the ConfigModel base and returns
 * single fields from them. Every getter goes through GetById.
 */
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
	public class RewardConfigModel: ConfigModel<RewardConfigData>
	{		
		public RewardConfigModel ()
		{

		}
		// externals
    	[Inject]
    	public RewardItemConfigModel rewardItemConfigModel{get;set;}

		public RewardConfigData GetById(string id)
		{
			// The id must exist: FirstOrDefault yields null for an unknown id, and calling Clone
			// on it throws. The "as" cast gives null if Clone returns another type.
			return _configs.FirstOrDefault(x => x.GetId() == id).Clone() as RewardConfigData;
		}
		public RewardType GetRewardType(string id) { return GetById(id).rewardType; }
		public List<GameElementData> GetRestrictions(string id) {return  GetById(id).restrictions; }
		public List<int> GetDelays(string id) {  return GetById(id).delays; }
		public DelayType GetDelayType(string id) { return GetById(id).delayType; }
  	}

}
