/*
 * Picks an index at random in proportion to per-element weights. Each element keeps its own weight
 * and the running total up to and including it, and getElement scales a 0-to-1 factor by the grand
 * total and binary-searches those running totals. setElemetWeight only marks the totals stale;
 * getElement or getTotalElementWeight rebuild them in one pass before reading.
 */
using System;
using UnityEngine;

public struct WeightetElement {
    /// <summary>
    /// Sum of ElementWeight over this element and every one before it; it is valid only after
    /// computeCumulativeWeights.
    /// </summary>
    public float CumulativeWeight;
    public float ElementWeight;

    public WeightetElement(float weight, float cumulativeWeight) {
        this.ElementWeight = weight;
        this.CumulativeWeight = cumulativeWeight;
    }
}

public class CarrotWeightedSelection {
    private float totalCumulativeWeight;
    private WeightetElement[] weightedElements;
    /// <summary>
    /// True while some weight has changed since the running totals were last summed.
    /// </summary>
    private bool isDirty = true;


    public CarrotWeightedSelection(uint size) {
        // Every element starts with weight 1, and isDirty is still true, so the first read
        // rebuilds the totals as 1, 2, 3 and so on.
        WeightetElement initialElement = new WeightetElement(1, 1);
        this.weightedElements = new WeightetElement[size];
        this.weightedElements.Populate<WeightetElement>(initialElement);
    }

    public CarrotWeightedSelection(WeightetElement[] weightedElements) {
        // The caller's array is kept rather than copied, so weight changes made through either
        // reference show up in both.
        this.weightedElements = weightedElements;

        if (weightedElements == null) {
            throw new ArgumentNullException("CarrotWeightedSelection - weightedElements may not be null");
        }
    }

    public void clear() {
        for (int i = 0; i < this.weightedElements.Length; i++) {
            this.weightedElements[i].ElementWeight = 0;
            this.weightedElements[i].CumulativeWeight = 0;
        }

        // All-zero weights are already consistent totals, so no recompute is needed.
        this.totalCumulativeWeight = 0;
        this.isDirty = false;
    }

    public int getElement(float factor) {
        if(factor < 0 || factor > 1) {
            throw new ArgumentOutOfRangeException("CarrotWeightedSelection - getElement - factor out of bounds");
        }

        // An empty set gives -1, and a single element is index 0 whatever its weight.
        if(this.weightedElements.Length == 0) {
            return -1;
        }
        else if (this.weightedElements.Length == 1) {
            return 0;
        }

        if (this.isDirty) {
            computeCumulativeWeights();
        }
        
        // Example: weights 1, 3 and 1 give totals 1, 4 and 5; factor 0.5 maps to 2.5, and index 1
        // has total 4 above 2.5 while index 0 has 1 below it, so 1 is returned.
        float randomValue = factor * this.totalCumulativeWeight;

        int min = 0;
        int max = this.weightedElements.Length - 1;
        int current = (min + max) / 2;

        // The search looks for the first element whose running total exceeds randomValue, and each
        // branch checks the neighbour on its far side to stop as soon as that boundary is found.
        while (min <= max) {
            current = (min + max) / 2;

            if (this.weightedElements[current].CumulativeWeight > randomValue) {
                if (current == 0 || this.weightedElements[current - 1].CumulativeWeight < randomValue) {
                    //return the found index
                    return current;
                }
                else {
                    max = current - 1;
                }
            }
            else if (this.weightedElements[current].CumulativeWeight < randomValue) {
                // Reading current + 1 needs a later element; one exists here because randomValue
                // is at most the last running total.
                if (this.weightedElements[current + 1].CumulativeWeight > randomValue) {
                    //return the next
                    return current + 1;
                }
                else {
                    min = current + 1;
                }
            }
            else {
                //by chance the next is directly the exact value
                return current;
            }
        }

        //return the last found index are the last is the one that is correct
        return min;
    }

    public float getTotalElementWeight() {

        // Recomputing first makes the sum reflect every setElemetWeight so far.
        if (this.isDirty) {
            computeCumulativeWeights();
        }

        return this.totalCumulativeWeight;
    }

    public void setElemetWeight(int index, float weight) {

        if(index < 0 || index >= this.weightedElements.Length) {
            throw new IndexOutOfRangeException("CarrotWeightedSelection - setElemetWeight - index out of bounds");
        }

        // Negative weights would make running totals decrease and break the binary search.
        if (weight < 0) {
            throw new ArgumentOutOfRangeException("CarrotWeightedSelection - setElemetWeight - negative weight");
        }

        this.weightedElements[index].ElementWeight = weight;
        // Totals are left alone here, so many weight changes cost one recompute at the next read.
        this.isDirty = true;
    }

    private void computeCumulativeWeights() {
        this.totalCumulativeWeight = 0;
        // Prefix sums: weights 2, 0 and 3 give running totals 2, 2 and 5 and a grand total of 5.
        for (int i = 0; i < this.weightedElements.Length; ++i) {
            this.totalCumulativeWeight += this.weightedElements[i].ElementWeight;
            this.weightedElements[i].CumulativeWeight = this.totalCumulativeWeight;
        }

        this.isDirty = false;
    }
}
