/*
 * Lists, fetches by id, creates, removes and checks the existence of stored images.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IImagesRepository
	{
		IEnumerable<IImage> GetImages();
		IImage GetImage(int id);
		IImage AddImage();
		void RemoveImage(IImage image);
		bool HasImage(int id);
	}
}
