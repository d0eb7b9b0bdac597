/*
 * Builds per-axis resampling tables that map each output pixel to a run of source pixels and the
 * weights to blend them. CalcKernels fills the shared static arrays kx/wx for width and ky/wy for
 * height, so the tables stay valid only until the next call. Each KernelInfo entry records where
 * its weights start in the flat weight array (ki) and the clamped source range min..max. Growing a
 * length uses a three-tap B-spline centred on the nearest source pixel. Shrinking or keeping a
 * length widens a quadratic kernel by the scale factor and then normalises it.
 */
using UnityEngine;


namespace Beldero.Utils {	public static class MagicKernel
	{
		#region Kernels
		/// <summary>
		/// Fixed-capacity shared tables: an output length above 8192, or more than 32768 weights in
		/// total for one axis, overruns these arrays.
		/// </summary>
		public static KernelInfo[] kx = new KernelInfo[8192];
		public static KernelInfo[] ky = new KernelInfo[8192];
		public static float[] wx = new float[32768];
		public static float[] wy = new float[32768];

		/// <summary>
		/// ki is the index of the first weight in the weight array. The weights for output pixel i
		/// cover source pixels min..max, one weight per pixel, in order.
		/// </summary>
		public struct KernelInfo
		{
			public short ki, min;
			public int max;
		}

		public static void CalcKernels(int w, int h, int w_new, int h_new)
		{
			CalcKernels(w_new, w, kx, wx);
			CalcKernels(h_new, h, ky, wy);
		}

		/// <summary>
		/// Fills kernel_i[0..len) and packs the weights back to back into kernel_w, with ki
		/// counting how many weights have been written so far.
		/// </summary>
		public static void CalcKernels(int len, int len0, KernelInfo[] kernel_i, float[] kernel_w)
		{
			float ratio = (float)len / len0;
			float step_inv = 1f / ratio;
			// Aligns pixel centres. For len=4 and len0=2, step_inv=0.5 and the phase is -0.25, so
			// output pixel 0 samples source position -0.25 and output pixel 3 samples 1.25.
			float phase_coordinates = 0.5f * (step_inv - 1f);

			var info = new KernelInfo();

			for (int new_i = 0, ki = 0; new_i < len; new_i++)
			{
				float org_f = phase_coordinates + new_i * step_inv;

				if (step_inv < 1f)
				{
					// upscale, B-spline kernel
					int org_i = Mathf.RoundToInt(org_f);
					info.ki = (short)ki;
					info.min = (short)(org_i - 1);
					info.max = (short)(org_i + 1);
					// Because org_i is the rounded value, dx stays within half a pixel, and the
					// three B-spline weights w0+v1+w2 always add up to 1.
					var dx = org_f - org_i;  // -0.5f..0.5f                    
					var v1 = 0.75f - dx * dx;
					var v0 = dx - 0.5f;
					var w0 = 0.5f * v0 * v0;
					var v2 = dx + 0.5f;
					var w2 = 0.5f * v2 * v2;
					// A tap that falls outside the image has its weight folded into the nearest
					// edge tap, so the sum stays 1. When len0 is 1, all three weights collapse
					// onto the single source pixel.
					if (info.min < 0)
					{
						info.min = 0;
						if (info.max >= len0)
						{
							info.max = len0 - 1;
							kernel_w[ki++] = v1 + w0 + w2;
						}
						else
						{
							kernel_w[ki++] = v1 + w0;
							kernel_w[ki++] = w2;
						}
					}
					else if (info.max >= len0)
					{
						info.max = len0 - 1;
						kernel_w[ki++] = w0;
						kernel_w[ki++] = v1 + w2;
					}
					else
					{
						kernel_w[ki++] = w0;
						kernel_w[ki++] = v1;
						kernel_w[ki++] = w2;
					}
				}
				else
				{
					const float q = 3f;

					// The support widens with the shrink factor. For len=2 and len0=4, step_inv=2,
					// so wid=3; output pixel 0 sits at org_f=0.5 and spans source pixels -2..3
					// before clamping.
					float wid = (q * 0.5f) * step_inv;
					info.ki = (short)ki;
					info.min = (short)Mathf.CeilToInt(org_f - wid);
					info.max = (short)Mathf.FloorToInt(org_f + wid);

					// add portption of pixels and calc weights
					float weight = 0;
					for (var i = info.min; i <= info.max; i++)
					{
						// This is the distance measured in output-pixel units. Below 0.5 the
						// kernel uses the centre parabola, and from 0.5 up to 1.5 it uses the
						// falling tail, which reaches 0 at 1.5.
						float w = (i - org_f) * ratio;
						if (w < 0f) w = -w;

						float v;
						if (w > 0.5f)
						{
							float d = w - 1.5f;
							v = 0.5f * d * d;
						}
						else
							v = 0.75f - w * w;

						// Out-of-range taps are skipped before anything is stored, so the count of
						// stored weights always matches the clamped min..max range below.
						if (i < 0 | i >= len0) continue;
						weight += v;
						kernel_w[ki++] = v;
					}

					if (info.min < 0) info.min = 0;
					if (info.max >= len0) info.max = len0 - 1;

					// Renormalises over the in-range taps only, so edge pixels still sum to 1 even
					// though part of their kernel was dropped.
					var weight_inv = 1f / weight;
					for (int i = info.min, ke = info.ki; i <= info.max; i++, ke++)
						kernel_w[ke] *= weight_inv;
				}

				kernel_i[new_i] = info;
			}
		}
		#endregion
	}
}
