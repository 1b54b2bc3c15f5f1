using System.Collections.Generic;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Builds a fixed list of 27 states, each with a numeric code, an upper-case name without
    /// accents, and two-letter initials. Each StateView instance creates its own list, so changes
    /// to one instance do not affect another. IsCurrent is left false on every entry, so a caller
    /// must set it to mark a selection.
    /// </summary>
    public class StateView
    {
        /// <summary>
        /// A public field rather than a property. It can be replaced or changed after construction.
        /// </summary>
        public List<StateModel> StateModel;
        public StateView()
        {
            // Entries keep the order written here and are not sorted by Code, so finding a state
            // by code or initials means searching the list.
            StateModel = new List<StateModel>()
            {
                new StateModel() { Code = 12, Name = "ACRE", Initials = "AC" },
                new StateModel() { Code = 27, Name = "ALAGOAS", Initials = "AL" },
                new StateModel() { Code = 16, Name = "AMAPA", Initials = "AP" },
                new StateModel() { Code = 13, Name = "AMAZONAS", Initials = "AM" },
                new StateModel() { Code = 29, Name = "BAHIA", Initials = "BA" },
                new StateModel() { Code = 23, Name = "CEARA", Initials = "CE" },
                new StateModel() { Code = 53, Name = "DISTRITO FEDERAL", Initials = "DF" },
                new StateModel() { Code = 32, Name = "ESPIRITO SANTO", Initials = "ES" },
                new StateModel() { Code = 52, Name = "GOIAS", Initials = "GO" },
                new StateModel() { Code = 21, Name = "MARANHAO", Initials = "MA" },
                new StateModel() { Code = 51, Name = "MATO GROSSO", Initials = "MT" },
                new StateModel() { Code = 50, Name = "MATO GROSSO DO SUL", Initials = "MS" },
                new StateModel() { Code = 31, Name = "MINAS GERAIS", Initials = "MG" },
                new StateModel() { Code = 15, Name = "PARA", Initials = "PA" },
                new StateModel() { Code = 25, Name = "PARAIBA", Initials = "PB" },
                new StateModel() { Code = 41, Name = "PARANA", Initials = "PR" },
                new StateModel() { Code = 26, Name = "PERNAMBUCO", Initials = "PE" },
                new StateModel() { Code = 22, Name = "PIAUI", Initials = "PI" },
                new StateModel() { Code = 33, Name = "RIO DE JANEIRO", Initials = "RJ" },
                new StateModel() { Code = 24, Name = "RIO GRANDE DO NORTE", Initials = "RN" },
                new StateModel() { Code = 43, Name = "RIO GRANDE DO SUL", Initials = "RS" },
                new StateModel() { Code = 11, Name = "RONDONIA", Initials = "RO" },
                new StateModel() { Code = 42, Name = "SANTA CATARINA", Initials = "SC" },
                new StateModel() { Code = 14, Name = "RORAIMA", Initials = "RR" },
                new StateModel() { Code = 35, Name = "SAO PAULO", Initials = "SP" },
                new StateModel() { Code = 28, Name = "SERGIPE", Initials = "SE" },
                new StateModel() { Code = 17, Name = "TOCANTINS", Initials = "TO" }
            };
        }
    }
}
