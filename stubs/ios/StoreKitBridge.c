/* Stands in for the native iOS StoreKit bridge of the Apple IAP plug-in: the functions
   AppleIAPIOS calls through [DllImport("__Internal")]. Built as lib__Internal.so next to the program.
   It answers unpaid: nothing is owned and a purchase fails unless a test's own call to
   _em_AppleIAP_MarkPaid marked that product paid. Replies reach the object "AppleIAPAgent" through
   UnitySendMessage, which the host hands over with _em_SetUnitySendMessage. A product's info is built
   from its id: the digits in the id are its price in cents (none: 99); an id holding "eur" is priced in
   euros and written as a euro storefront writes it (1.299,99 €), any other in US dollars ($1,299.99). */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define DELIM "|||"
#define AGENT "AppleIAPAgent"

typedef void (*send_message_fn)(const char *obj, const char *method, const char *text);

static send_message_fn send_message;
static char *products;	/* the ids Init was given, as |||id|||id||| */
static char *paid;	/* the ids marked paid, same form */
static char *info;	/* the last product info handed out */
static long transactions;

void _em_SetUnitySendMessage(send_message_fn fn)
{
	send_message = fn;
}

static void UnitySendMessage(const char *obj, const char *method, const char *text)
{
	if (send_message)
		send_message(obj, method, text);
}

static int listed(const char *list, const char *id)
{
	char *key;
	int found;

	asprintf(&key, DELIM "%s" DELIM, id);
	found = list && strstr(list, key);
	free(key);
	return found;
}

void _em_AppleIAP_MarkPaid(const char *productId)
{
	char *old = paid;

	asprintf(&paid, "%s%s" DELIM, old ? old : DELIM, productId);
	free(old);
}

void _em_AppleIAP_Init(const char *productIds, int shouldShowSpinner, int verifyReceiptFromDevice, const char *serverReceiveReceiptURL)
{
	free(products);
	asprintf(&products, DELIM "%s" DELIM, productIds);
	UnitySendMessage(AGENT, "a", "true");
	UnitySendMessage(AGENT, "c", "");
}

const char *_em_AppleIAP_GetProductInfo(const char *productId)
{
	long cents = 0, digits = 0;
	char whole[32], price[48], *p = price;
	int n, i, euro = strstr(productId, "eur") != NULL;

	if (!listed(products, productId))
		return NULL;
	for (const char *c = productId; *c; c++)
		if (*c >= '0' && *c <= '9' && digits++ < 15)
			cents = cents * 10 + (*c - '0');
	if (!digits)
		cents = 99;
	n = sprintf(whole, "%ld", cents / 100);
	if (!euro)
		*p++ = '$';
	for (i = 0; i < n; i++) {
		if (i > 0 && (n - i) % 3 == 0)
			*p++ = euro ? '.' : ',';
		*p++ = whole[i];
	}
	sprintf(p, euro ? ",%02ld €" : ".%02ld", cents % 100);
	free(info);
	asprintf(&info, "%s" DELIM "%s, sold by the StoreKit stand-in" DELIM "%s" DELIM "%s", productId, productId, price, euro ? "EUR" : "USD");
	return info;
}

void _em_AppleIAP_Purchase(const char *productId, int quantity, const char *extras)
{
	char *reply;

	if (listed(products, productId) && listed(paid, productId)) {
		asprintf(&reply, "%s" DELIM "%ld" DELIM "%ld" DELIM "%d", productId, (long)time(NULL), ++transactions, quantity);
		UnitySendMessage(AGENT, "f", reply);
	} else {
		asprintf(&reply, "%s" DELIM "%s (quantity %d, extras \"%s\")", productId,
			listed(products, productId) ? "payment not made" : "unknown product", quantity, extras);
		UnitySendMessage(AGENT, "g", reply);
	}
	free(reply);
}

void _em_AppleIAP_RestoreCompletedTransactions(void)
{
	char *ids = strdup(products ? products : ""), *id = ids, *end;

	while ((end = strstr(id, DELIM))) {
		*end = '\0';
		if (*id && listed(paid, id))
			UnitySendMessage(AGENT, "e", id);
		id = end + strlen(DELIM);
	}
	free(ids);
	UnitySendMessage(AGENT, "k", "");
}
