/*
 * An empty type with no members, so its instances carry no data.
 */
namespace DalreNia.ModelEntities
{
    public class PaymentModel
    {
    }
}
