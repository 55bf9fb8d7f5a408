public enum StoreError
{
	SHOP_ERROR_NONE,
	SHOP_ERROR_NETWORK,
}
