/*
 * Holds a tariff name and id for display. `IsStandart` is the opposite of the constructor's
 * `isInvert`, so it defaults to true.
 */
namespace BraviBex.ViewModels
{
    public class TarifViewModel
    {

        public string Id { get; set; } = "";
        public string Name { get; set; } = "";

        public TarifViewModel(string name, string id ="", bool isInvert = false)
        {
            this.Id = id;
            this.Name = name;
            this.IsStandart =  !isInvert;
        }

        public bool IsStandart { get; set; }
    }
}
