namespace Pellalix.Common
{
}
