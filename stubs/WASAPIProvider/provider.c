/* Stand-in for the native GARSALIA.Audio.WASAPIProvider.dll (a Windows sound device, not in the repo).
   A plain sound device for Linux: it keeps the tone generator's state and "plays" into a 16-bit mono
   WAV file in the temp folder (GARSALIA.Audio.WASAPIProvider.out.wav), so what the program plays can
   be heard or checked. The sound file player copies the file it is given to the same output. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <wchar.h>

#define RATE 8000

typedef struct { int playing; double freq, vol, phase, since; short *buf; long n, cap; } ToneGen;

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

static void out_path(char *p, size_t n) { const char *d = getenv("TMPDIR"); snprintf(p, n, "%s/GARSALIA.Audio.WASAPIProvider.out.wav", d && *d ? d : "/tmp"); }

static void put32(FILE *f, unsigned v) { fwrite(&v, 4, 1, f); }
static void put16(FILE *f, unsigned short v) { fwrite(&v, 2, 1, f); }

static void write_wav(const short *s, long n)
{
	char p[4096]; FILE *f; out_path(p, sizeof p);
	if (!(f = fopen(p, "wb"))) return;
	fwrite("RIFF", 1, 4, f); put32(f, 36 + n * 2); fwrite("WAVEfmt ", 1, 8, f);
	put32(f, 16); put16(f, 1); put16(f, 1); put32(f, RATE); put32(f, RATE * 2); put16(f, 2); put16(f, 16);
	fwrite("data", 1, 4, f); put32(f, n * 2); fwrite(s, 2, n, f); fclose(f);
}

/* Renders the tone from the last change up to now. */
static void render(ToneGen *g)
{
	double t = now(); long k = (long)((t - g->since) * RATE), i;
	g->since = t;
	if (!g->playing || k <= 0) return;
	if (g->n + k > g->cap) { g->cap = (g->n + k) * 2; g->buf = realloc(g->buf, g->cap * sizeof(short)); }
	for (i = 0; i < k; i++) {
		g->buf[g->n++] = (short)(32767 * g->vol * sin(g->phase));
		g->phase += 2 * M_PI * g->freq / RATE;
	}
}

void *ToneGen_Create(void) { return calloc(1, sizeof(ToneGen)); }
int ToneGen_Start(ToneGen *g, double f, double v) { g->n = 0; g->phase = 0; g->freq = f; g->vol = v; g->since = now(); g->playing = 1; return 1; }
void ToneGen_SetFrequency(ToneGen *g, double f) { render(g); g->freq = f; }
void ToneGen_SetVolume(ToneGen *g, double v) { render(g); g->vol = v; }
void ToneGen_Stop(ToneGen *g) { render(g); g->playing = 0; write_wav(g->buf, g->n); }
int ToneGen_IsPlaying(ToneGen *g) { return g->playing; }
void ToneGen_Release(ToneGen *g) { free(g->buf); free(g); }

void *SoundFilePlayer_Create(void) { return calloc(1, 1); }
void *SoundFilePlayer_PlaySoundFile(void *h, const unsigned short *file)
{
	char p[4096], o[4096]; size_t i; FILE *in, *out; char b[4096]; size_t r;
	for (i = 0; file[i] && i < sizeof p - 1; i++) p[i] = (char)file[i];
	p[i] = 0; out_path(o, sizeof o);
	if (!(in = fopen(p, "rb"))) return 0;
	if (!(out = fopen(o, "wb"))) { fclose(in); return 0; }
	while ((r = fread(b, 1, sizeof b, in)) > 0) fwrite(b, 1, r, out);
	fclose(in); fclose(out);
	return h;
}
void SoundFilePlayer_Release(void *h) { free(h); }
