/*
 * A list of dated swell definitions that carries its own Date and Index.
 */
using ReefExplorer;

namespace Obviria.BusinessObjects;

public class SwellTrain : List<(DateTime, ReefExplorer.SwellDefinition)> {

    public DateTime Date;

    public int Index;


}
