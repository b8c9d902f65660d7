namespace GooglePlayGames.BasicApi
{
	// Data sources including cache and network are available to read events. When data source
	// is ReadCacheOrNetwork, the callback could be invoked twice if we were able to load data from
	// the cache successfully. Firstly it will return the date from cache and call the callback with
	// ResponseStatus.SuccessFromCache. Then load from the network and call the callback with
	// ResponseStatus.Success or Failure.
	// Note: Make sure that the callback is not expected to be called only once. When using
	// ReadNetworkOnly, if network failed, then change the data source to ReadCacheOrNetwork and try
	// again.
	public enum DataSource
	{
		/// <summary>
		/// ReadCacheOrNetwork is 0, so an unset DataSource means the mode whose callback may fire
		/// twice.
		/// </summary>
		ReadCacheOrNetwork,
		ReadNetworkOnly,
	}
}
