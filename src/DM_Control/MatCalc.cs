/*
 * Fits a straight line y ≈ c0 + c1·x to sample points by ordinary least squares, using small
 * dense-matrix helpers. SolveLeastSquare builds the design matrix A (a column of ones and a column
 * of x) and its transpose A_. It then computes (AᵀA)⁻¹·Aᵀ·y with MatProduct and the closed-form
 * 2×2 MatInvert2. The result is a 2×1 matrix with the intercept at [0,0] and the slope at [1,0].
 * All methods are static, share no state and return newly allocated arrays.
 */
using System;
namespace DM_Control {
    class MatCalc {
        public MatCalc() {
        }

        static public double[,] MatProduct(double[,] a, double[,] b) {
            // Matrix product a x b = a * b
            int n, m;

            int size_a = a.Length;
            int size_b = b.Length;

            n = a.GetLength(0);
            int d = a.GetLength(1);
            m = b.GetLength(0);
            int p = b.GetLength(1);

            // The inner dimensions must agree: a 2×n matrix times an n×1 matrix gives 2×1, and any
            // other pairing throws ArrayTypeMismatchException before anything is allocated.
            if(size_a != n * d || size_b != m * p || d != m) {
                throw (new ArrayTypeMismatchException("Wrong size"));
            }
            double[,] c = new double[n, p];

            for(int i = 0; i < n; i++) {
                for(int j = 0; j < p; j++) {
                    double temp = 0;
                    for(int k = 0; k < d; k++) {
                        temp += a[i, k] * b[k, j];
                    }
                    c[i, j] = temp;
                }
            }
            return c;
        }

        static public double[,] MatTranspose(double[,] m) {
            int rows = m.GetLength(0);
            int cols = m.GetLength(1);
            double[,] ret = new double[cols, rows];

            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < cols; j++) {
                    ret[j, i] = m[i, j];
                }
            }
            return ret;
        }

        static public double[,] MatInvert2(double[,] m) {
            double[,] ret = new double[2, 2];
            // sc is the determinant. With doubles, dividing by a zero determinant gives Infinity
            // or NaN rather than an exception; for least squares this happens when all x values
            // are equal.
            double sc = m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
            ret[0, 0] = m[1, 1] / sc;
            ret[0, 1] = -m[0, 1] / sc;
            ret[1, 0] = -m[1, 0] / sc;
            ret[1, 1] = m[0, 0] / sc;
            return ret;
        }

        static public double[,] SolveLeastSquare(double[] x, double[] y) {
            // System of 2 linear equations with 2 unknowns, solved by least square method
            double[,] A, y1, A_;
            // The point count comes from x alone, so y needs at least n elements or the indexing
            // in the loop throws.
            int n = x.GetLength(0);

            A = new double[n, 2];
            y1 = new double[n, 1];
            A_ = new double[2, n];

            for(int i = 0; i < n; i++) {
                A[i, 0] = 1.0;
                A[i, 1] = x[i];
                y1[i, 0] = y[i];

                A_[0, i] = 1.0;
                A_[1, i] = x[i];
            }
            // Example: x = {0,1,2}, y = {1,3,5} gives AᵀA = [[3,3],[3,5]] with determinant 6 and
            // Aᵀy = [9,13]. That yields intercept 5/6·9 − 1/2·13 = 1 and slope −1/2·9 + 1/2·13 =
            // 2.
            return MatProduct(MatProduct(MatInvert2(MatProduct(A_, A)), A_), y1);
        }
    }
}
