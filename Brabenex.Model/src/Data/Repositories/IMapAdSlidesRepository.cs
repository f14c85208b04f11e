/*
 * Lists slides and adds or removes them; CreateSlide and AddSlide are separate methods.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IMapAdSlidesRepository
	{
		IEnumerable<IMapAdSlide> GetSlides();
		IMapAdSlide CreateSlide();
		void AddSlide(IMapAdSlide slide);
		void RemoveSlide(IMapAdSlide slide);
	}
}
