/*
 * Adds two public double fields, a sum of squares and a mean square error, to ResultCluster.
 */
using Utilities;

public class ResultKMeansCluster: ResultCluster
{
    public double dSumOfSquare;
    public double dMeanSquareError;
}
