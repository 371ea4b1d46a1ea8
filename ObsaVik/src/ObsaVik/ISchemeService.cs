/*
 * Scheme contract offering an observable scheme list, lookup by id string, updating, and applying
 * to a scheme. It also has Open and Close lifecycle calls that return success flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaVik.ModelTypes;

namespace ObsaVik
{
    public interface ISchemeService
    {
        IObservable<IEnumerable<Scheme>> Schemes();

        Task<Scheme> Scheme(string schemeId);

        Task<bool> UpdateSchemesAsync();

        Task<bool> ApplyToScheme(Scheme scheme);

        Task<bool> OpenAsync();

        Task<bool> CloseAsync();
    }
}
