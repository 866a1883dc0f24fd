/*
 * Creates a document at filepath from a header row and rows of strings.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Common
{
	public interface IExcelService
	{
		void CreateExcelDoc(string filepath, List<string> headers, List<List<string>> values);
	}
}
