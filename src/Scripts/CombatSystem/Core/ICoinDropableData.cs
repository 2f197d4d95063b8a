/*
 * Read-only coin drop settings for a dungeon floor; the amount offset is a float while the rest
 * are ints.
 */
namespace CombatSystem.Core
{
	public interface ICoinDropableData : ILevelDropableData,IData
	{
		int DungeoFloor { get;  }
		int CoinDropNumber { get;  }
		int CoinDropOffset { get;  }

		int CoinAmount { get;  }
		float CoinAmountOffset { get;  }
		int CoinAmountMin { get;  }
		int CoinAmountMax { get;  }
	}
}
